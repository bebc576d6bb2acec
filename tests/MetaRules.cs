// The rules around the runs: the economy, the rewards, the unlock flags, the results gifts, translation, the
// language settings and the purchases.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using EpicTranslateTool;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using static Play;

public class MetaRules
{
    /// <summary>
    /// With DOUBLE_COINS set, added coins count twice. 50 + 2 × 15 = 80 is too few for the loot box
    /// or the 100-coin character. Adding 10 more gives 80 + 20 = 100, and the loot box then leaves
    /// 0.
    /// </summary>
    [Fact]
    public void CoinsAreDoubledWhenBoughtAndSpentOnlyWhenAffordable()
    {
        Returning(("TOTAL_COINS", 50), ("DOUBLE_COINS", 1));
        Wait(0.1f);
        EconomySystem economy = Get<EconomySystem>("_EconomySystem");
        Assert.Equal(80, economy.AddCoins(15));
        Assert.False(economy.BuyLootBox());
        HeroModel hero = new GameObject("Hero").AddComponent<HeroModel>();
        hero.Price = 100;
        Assert.False(economy.BuyCharacter(hero));
        Assert.Equal(80, PlayerPrefs.GetInt("TOTAL_COINS"));
        economy.AddCoins(10);
        Assert.True(economy.BuyLootBox());
        Assert.Equal(0, economy.GetTotalCoins());
    }

    /// <summary>
    /// Each reward is written as type:coins and the entries are joined by spaces, for example
    /// "TIMED:-1 CHARACTER:100".
    /// </summary>
    static string Kinds(List<Rewards> rewards) => string.Join(" ", rewards.Select(r => r.type + ":" + r.coins));

    [Fact]
    public void RewardsFollowTheVideoFrequencyTheTimedTableAndTheCharacterPrice()
    {
        string old = DateTime.Now.AddMinutes(-1).ToString("yyyyMMddHHmm");
        // The test starts with 95 coins, a timed gift that fell due a minute ago and a timed
        // counter of 9.
        Returning(("TOTAL_COINS", 95), ("TIMED_REWARD_NEXT_UPDATE", old), ("TIMED_REWARD_COUNTER", 9));
        Wait(0.1f);
        RewardSystem rewards = Get<RewardSystem>("_RewardSystem");
        EconomySystem economy = Get<EconomySystem>("_EconomySystem");
        // With the counter at 9, the first read lists a purchase offer and a due timed gift worth
        // 40 to 80 coins.
        List<Rewards> first = rewards.GetRewards();
        Assert.Equal(new[] { Rewards.TYPE.PURCHASE, Rewards.TYPE.TIMED }, first.Select(r => r.type).ToArray());
        Assert.InRange(first[1].coins, 40, 80);
        rewards.GetRewards();
        rewards.GetRewards();
        // After three earlier reads, the fourth leads with a 20-coin video reward and sets
        // VIDEO_REWARD_COUNTER back to 0.
        Assert.Equal(Rewards.TYPE.VIDEO + ":20", Kinds(rewards.GetRewards()).Split(' ')[0]);
        Assert.Equal(0, PlayerPrefs.GetInt("VIDEO_REWARD_COUNTER"));

        // With ads off, the timed gift five minutes away and 95 + 5 = 100 coins, the list holds a
        // timed entry at −1 coins and a character entry at 100.
        PlayerPrefs.SetInt("ACTIVE_ADS", 0);
        PlayerPrefs.SetString("TIMED_REWARD_NEXT_UPDATE", DateTime.Now.AddMinutes(5).ToString("yyyyMMddHHmmss"));
        economy.AddCoins(5);
        Assert.Equal("TIMED:-1 CHARACTER:100", Kinds(rewards.GetRewards()));
        // The loot box spends the 100 coins. Then an empty next-update time with counter 1 gives a
        // timed gift of 10 to 20 coins, and the character entry turns to −100.
        economy.BuyLootBox();
        PlayerPrefs.SetString("TIMED_REWARD_NEXT_UPDATE", "");
        PlayerPrefs.SetInt("TIMED_REWARD_COUNTER", 1);
        List<Rewards> poor = rewards.GetRewards();
        Assert.InRange(poor[0].coins, 10, 20);
        Assert.Equal("CHARACTER:-100", Kinds(poor).Split(' ')[1]);
        // With the counter at 2, only the character entry is listed.
        PlayerPrefs.SetInt("TIMED_REWARD_COUNTER", 2);
        Assert.Equal("CHARACTER:-100", Kinds(rewards.GetRewards()));
    }

    [Fact]
    public void APaidUnlockSetsTheFlagsBelowAndAbove30AndARepeatChangesNothing()
    {
        // This starts from character 3 with hidden flags 8 | 1 = 9. The purchase sets bit 3 in
        // unlocked (1 << 3 = 8) and clears it from hidden, leaving 1.
        Returning(("UNLOCKED_SCENE", "Jobs"), ("UNLOCKED_CHARACTER", 3), ("Jobs_HIDDEN_BLIT_FLAGS_1", 8 | 1));
        Wait(0.1f);
        PurchaseManager purchases = Get<PurchaseManager>("_PurchaseManager");
        PaidStore.Open(purchases);
        var results = new List<bool>();
        purchases.BuyProductID(PurchaseManager.UnlockCharacter, results.Add);
        Assert.Equal(8, PlayerPrefs.GetInt("Jobs_UNLOCKED_BLIT_FLAGS_1"));
        Assert.Equal(1, PlayerPrefs.GetInt("Jobs_HIDDEN_BLIT_FLAGS_1"));
        // Hidden is set back to 8 so that the repeat, logged as Repetido, can be seen to leave it
        // untouched.
        PlayerPrefs.SetInt("Jobs_HIDDEN_BLIT_FLAGS_1", 8);
        Assert.Contains("Repetido", Log(() => purchases.BuyProductID(PurchaseManager.UnlockCharacter, results.Add)));
        Assert.Equal(8, PlayerPrefs.GetInt("Jobs_HIDDEN_BLIT_FLAGS_1"));
        // Character 31 lies past the first flag word. It lands in the _2 keys at bit 31 − 30 = 1,
        // value 2, and the double-coins purchase sets that bit as well as DOUBLE_COINS.
        PlayerPrefs.SetInt("UNLOCKED_CHARACTER", 31);
        purchases.BuyProductID(PurchaseManager.DoubleCoins, results.Add);
        Assert.Equal(2, PlayerPrefs.GetInt("Jobs_UNLOCKED_BLIT_FLAGS_2"));
        Assert.Equal(0, PlayerPrefs.GetInt("Jobs_HIDDEN_BLIT_FLAGS_2"));
        Assert.Equal(1, PlayerPrefs.GetInt("DOUBLE_COINS"));
        // Removing ads stores ACTIVE_ADS 0, and each of the three purchases reports success.
        purchases.BuyProductID(PurchaseManager.RemoveAds, results.Add);
        Assert.Equal(0, PlayerPrefs.GetInt("ACTIVE_ADS", 1));
        Assert.Equal(new[] { true, true, true }, results.ToArray());
    }

    [Fact]
    public void CharacterSelectReadsTheSavedFlagsAndUnlocksOnAReceiptButNotOnAWrongCode()
    {
        // Unlocked 2 holds bit 1 and hidden 1 holds bit 0. The first character shows as ??? and
        // can't be played, the next is Doctor and playable, and the third is ??? again.
        Returning(("Jobs_UNLOCKED_BLIT_FLAGS_1", 2), ("Jobs_HIDDEN_BLIT_FLAGS_1", 1));
        Wait(0.1f);
        Press("_MainTitleScreenController", "LoadScene", "CharacterSelect");
        Wait(2);
        Assert.Equal("???", Text("Name"));
        Assert.False(Get<Button>("PlayBtn").interactable);
        Do("drag CharactersContent -80");
        Assert.Equal("Doctor", Text("Name"));
        Assert.True(Get<Button>("PlayBtn").interactable);
        Do("drag CharactersContent -80");
        Assert.Equal("???", Text("Name"));
        // Pressing ShowCode through the helper is expected to throw here, so the code popup is
        // opened by calling the controller directly.
        Assert.Throws<ArgumentException>(() => Press("CharacterSelect", "ShowCode"));
        Get<CharacterSelectController>("CharacterSelect").ShowCode();
        // A wrong code leaves the code popup up and the unlock flags at 2.
        Get<InputField>("Code").text = "WRONG";
        Get<CharacterSelectController>("CharacterSelect").CheckCode();
        Assert.True(Shown("PopupCode"));
        Assert.Equal(2, PlayerPrefs.GetInt("Jobs_UNLOCKED_BLIT_FLAGS_1"));

        // A valid receipt sets bit 0: unlocked becomes 2 | 1 = 3, and hidden becomes 1 without bit
        // 0, which is 0. A second receipt only logs Repetido.
        Get<CharacterSelectController>("CharacterSelect").CheckReceiptCallback(true);
        Assert.Equal(3, PlayerPrefs.GetInt("Jobs_UNLOCKED_BLIT_FLAGS_1"));
        Assert.Equal(0, PlayerPrefs.GetInt("Jobs_HIDDEN_BLIT_FLAGS_1"));
        Assert.Contains("Repetido", Log(() => Get<CharacterSelectController>("CharacterSelect").CheckReceiptCallback(true)));
    }

    [Fact]
    public void ThePrizeMachineChargesTheLootBoxAndARepeatOffersAClipOrCoins()
    {
        // Every character the machine gives is already unlocked.
        Results(("TOTAL_COINS", 150), ("Jobs_UNLOCKED_BLIT_FLAGS_1", 7), ("Animals_UNLOCKED_BLIT_FLAGS_1", 7));
        // Bits 0 to 2 (value 7) are unlocked in both collections, so the machine's character is a
        // repeat. The charge leaves 150 − 100 = 50 coins, and the popup offers a clip or coins.
        Press("CharacterRibbon", "ActivateGift");
        Assert.True(Shown("sptMaquina"));
        Press("_ResultScreenController", "BntGiftAction");
        Assert.Equal(50, PlayerPrefs.GetInt("TOTAL_COINS"));
        Press("sptMaquina", "CallActivation");
        Wait(0.5f);
        Assert.True(Shown("PopUp"));
        // The engine's loaded scenes: the new character's collection takes the place of the old one.
        Func<int> loaded = () => ((System.Collections.ICollection)typeof(UnityEngine.SceneManagement.SceneManager).GetField("scenes", System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null)).Count;
        int before = loaded();
        // The first VideoReward keeps the popup and changes no loaded scene. The second pays 20
        // (50 + 20 = 70) and closes the gift panel without any new unlock.
        Press("_ResultScreenController", "VideoReward");
        Wait(0.5f);
        Assert.True(Shown("PopUp"));
        Assert.Equal(before, loaded());
        Press("_ResultScreenController", "VideoReward");
        Wait(2.5f);
        Assert.Equal(70, PlayerPrefs.GetInt("TOTAL_COINS"));
        Assert.False(Shown("PanelGift"));
        Assert.Equal(7, PlayerPrefs.GetInt("Animals_UNLOCKED_BLIT_FLAGS_1"));

        // With no character unlocked, the machine gives a new one and sets a flag in exactly one
        // of the two collections. With AchievementCont at 4, this brings Novice collector to 100.
        Results(("TOTAL_COINS", 150), ("AchievementCont", 4), ("Jobs_UNLOCKED_BLIT_FLAGS_1", 0), ("Animals_UNLOCKED_BLIT_FLAGS_1", 0));
        Press("CharacterRibbon", "ActivateGift");
        Press("_ResultScreenController", "BntGiftAction");
        Press("sptMaquina", "CallActivation");
        Wait(0.5f);
        Assert.False(Shown("PopUp"));
        Assert.Contains(Text("Name"), new[] { "Chef", "Doctor", "Pilot", "Cat", "Dog", "Owl" });
        Assert.Equal(1, new[] { "Jobs", "Animals" }.Count(c => PlayerPrefs.GetInt(c + "_UNLOCKED_BLIT_FLAGS_1") > 0));
        Assert.Equal(100, NPBinding.GameServices.Achievements["Novice collector"]);
        // Two shares of the result, about a second apart, add 10 coins: 50 + 10 = 60.
        Press("_ResultScreenController", "ButtonShare", "1");
        Wait(1.1f);
        Press("_ResultScreenController", "ButtonShare", "1");
        Wait(1.1f);
        Assert.Equal(60, PlayerPrefs.GetInt("TOTAL_COINS"));
    }

    [Fact]
    public void TheVideoRibbonPaysTheRemoveAdsRibbonIsRefusedAndTheViewsOpen()
    {
        // With VIDEO_REWARD_COUNTER 3, the results show the video ribbon and no purchase ribbon,
        // and INTERSTITIALAD 10 comes back as 0.
        Results(("VIDEO_REWARD_COUNTER", 3), ("INTERSTITIALAD", 10));
        Assert.Equal(0, PlayerPrefs.GetInt("INTERSTITIALAD", -1));
        Assert.False(Shown("PurchaseRibbon"));
        Press("VideoRibbon", "ActivateGift");
        Assert.Equal("20", Text("GiftCoins"));
        // After just over 3 seconds the 20 coins are saved and the ribbon says they were earned.
        Wait(3.1f);
        Assert.Equal(20, PlayerPrefs.GetInt("TOTAL_COINS"));
        Assert.Equal("20 coins earned", Find("VideoRibbon").transform.GetChild(0).GetChild(0).GetComponent<Text>().text);
        // The blue and brown buttons log the leaderboard and achievements views.
        Assert.Contains("Leaderboard view", Log(() => Press("_ResultScreenController", "BntBlueColor")));
        Assert.Contains("Achievements view", Log(() => Press("_ResultScreenController", "BtnBrownColor")));

        // With ACTIVE_ADS 1, the interstitial counter goes from 1 to 2. Without a paying store the
        // remove-ads purchase fails, and ads stay on.
        Results(("ACTIVE_ADS", 1), ("INTERSTITIALAD", 1));
        Assert.Equal(2, PlayerPrefs.GetInt("INTERSTITIALAD"));
        Press("PurchaseRibbon", "ActivateGift");
        Assert.Equal("$0.99", Text("Price"));
        Assert.Contains("OnPurchaseFailed", Log(() => Press("_ResultScreenController", "RemoveAdsAction")));
        Assert.Equal(1, PlayerPrefs.GetInt("ACTIVE_ADS", 1));

        // With ACTIVE_ADS 0, the counter is left at 10.
        Results(("ACTIVE_ADS", 0), ("INTERSTITIALAD", 10));
        Assert.Equal(10, PlayerPrefs.GetInt("INTERSTITIALAD"));
    }

    [Fact]
    public void TranslationMapsLanguagesMarksMissingKeysAndTranslatesLocally()
    {
        Returning();
        Wait(0.1f);
        // Languages map to cultures, and Unknown maps to the invariant culture. A missing key, or
        // a key missing in one language, gives #NOTTRANSLATED until SetTranslation adds it, and
        // Best 136 gives Best for Serbo-Croatian.
        Assert.Equal("hr-HR", EpicTranslationHandler.TranslateSystemLanguageToCultureInfo(SystemLanguage.Croatian).Name);
        Assert.Equal(CultureInfo.InvariantCulture, EpicTranslationHandler.TranslateSystemLanguageToCultureInfo(SystemLanguage.Unknown));
        Assert.Equal("zh-CHS", EpicTranslationHandler.TranslateSystemLanguageToCultureInfo(SystemLanguage.ChineseSimplified).Name);
        Assert.Equal("de", EpicTranslationHandler.TranslateSystemLanguageToCultureInfo(SystemLanguage.German).Name);
        Assert.Equal("#NOTTRANSLATED", EpicTranslator.Translate("No such key"));
        Assert.Equal("#NOTTRANSLATED", EpicTranslator.Translate("Hello", SystemLanguage.German));
        EpicTranslationHandler.SetTranslation(SystemLanguage.German, "Hello", "Hallo");
        Assert.Equal("Hallo", EpicTranslator.Translate("Hello", SystemLanguage.German));
        Assert.Contains("de", EpicTranslationHandler.GetSupportedLanguages());
        Assert.Equal("Best", EpicTranslator.Translate("Best 136", SystemLanguage.SerboCroatian));

        // With Spanish as target the label picks the es value. German has no local key, so the
        // text stays Greeting.
        foreach (var (language, shown) in new[] { (SystemLanguage.Spanish, "Hola local"), (SystemLanguage.German, "Greeting") })
        {
            EpicTranslator.SetTargetLanguage(language);
            var label = new GameObject("Local", typeof(Text));
            // The label stays inactive while the component is added and filled in, so the
            // translation runs on activation with every field already set.
            label.SetActive(false);
            label.GetComponent<Text>().text = "Greeting";
            EpicTranslate translate = label.AddComponent<EpicTranslate>();
            translate.textComponent = label.GetComponent<Text>();
            translate.UseLocalTranslation = true;
            translate.translationKeys = new List<string> { "en", "es" };
            translate.translationValues = new List<string> { "Hello local", "Hola local" };
            label.SetActive(true);
            Assert.Equal(shown, label.GetComponent<Text>().text);
        }
    }

    [Fact]
    public void TheLanguageCyclesAndChoosesTheFont()
    {
        // Starting from English with CHINISE_LANGUAJE 1, the credits use the Default font. Two
        // language presses go to Spanish and back to English (Language 0) and clear
        // CHINISE_LANGUAJE, after which the credits font is Ogre.
        Returning(("CHINISE_LANGUAJE", 1), ("Language", 0), ("#EpicTranslateTargetLanguage#NorraNia#", "English"));
        Wait(2);
        Press("_MainTitleScreenController", "Credits");
        Assert.Equal("Default", Get<Text>("More").font.name);
        Press("_CreditsController", "Return");
        Press("_MainTitleScreenController", "Settings");
        Press("_SettingsController", "Idioma");
        Press("_SettingsController", "Idioma");
        Assert.Equal("Hello", Text("Idiom"));
        Assert.Equal(0, PlayerPrefs.GetInt("Language"));
        Assert.Equal(0, PlayerPrefs.GetInt("CHINISE_LANGUAJE"));
        Do("key escape");
        Press("_MainTitleScreenController", "Credits");
        Assert.Equal("Ogre", Get<Text>("More").font.name);

        // With a saved Spanish target but no Language pref, English is reported and Language still
        // reads as −1.
        Returning(("#EpicTranslateTargetLanguage#NorraNia#", "Spanish"));
        Wait(0.1f);
        Assert.Equal(SystemLanguage.English, EpicTranslator.GetTargetLanguage());
        Assert.Equal(-1, PlayerPrefs.GetInt("Language", -1));
    }
}
