/// <summary>
/// Reward data: a TYPE and coin amount; RewardCharacter adds a character price.
/// </summary>
public class Rewards {
    public enum TYPE {
        NONE,
        VIDEO,
        TIMED,
        CHARACTER,
        PURCHASE
    };

    public TYPE type;
    public int coins;
}

public class RewardCharacter : Rewards {
    public int charPrice;
}
