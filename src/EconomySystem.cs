/*
 * Keeps the coin balance in memory, loaded once in Start, and saves it to PlayerPrefs after every
 * change. Coins are added, doubled when the saved flag is set, and purchases are only charged when
 * affordable.
 */
using UnityEngine;

public class EconomySystem : MonoBehaviour
{
    [Tooltip("Loot box price (in coins)")]
    public int lootBoxPrice;
    private int totCoins;

    private void Start()
    {
        // Reads 0 when no total has been saved.
        totCoins = PlayerPrefs.GetInt("TOTAL_COINS");
    }

    public int GetTotalCoins()
    {
        return totCoins;
    }

    /// <summary>
    /// When DOUBLE_COINS is 1 the amount is doubled (15 adds 30), and the new total is saved and
    /// returned.
    /// </summary>
    public int AddCoins(int coins)
    {
        int dblCoin = PlayerPrefs.GetInt("DOUBLE_COINS", 0);

        if (dblCoin == 1)
            coins *= 2;

        totCoins += coins;
        PlayerPrefs.SetInt("TOTAL_COINS", totCoins);

        return totCoins;
    }

    public bool BuyCharacter(HeroModel hero)
    {
        bool success = false;
        // A purchase only deducts when the balance covers the price, so these methods cannot drive
        // it negative. On failure they return false and leave the total untouched.
        if (totCoins >= hero.Price)
        {
            totCoins -= hero.Price;
            PlayerPrefs.SetInt("TOTAL_COINS", totCoins);
            success = true;
        }

        return success;
    }

    public bool BuyLootBox()
    {
        bool success = false;
        if (totCoins >= lootBoxPrice)
        {
            totCoins -= lootBoxPrice;
            PlayerPrefs.SetInt("TOTAL_COINS", totCoins);
            success = true;
        }

        return success;
    }
}
