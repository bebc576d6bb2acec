// What a player can do, one test each, played through the example's scenes.
using System;
using System.Linq;
using UnityEngine;
using VoxelBusters.NativePlugins;
using Xunit;
using static Play;

public class Jobs
{
    /// <summary>
    /// With no saved progress, the game opens on the prize machine instead of the title. The
    /// character it gives becomes the saved selection, the first-install flag drops to 0, and both
    /// rating timestamps get the same non-empty value.
    /// </summary>
    [Fact]
    public void FirstStartOpensThePrizeMachineForAFreeCharacter()
    {
        Start();
        Wait(2);
        Assert.True(Shown("sptMaquina"));
        Assert.False(Shown("MainTitleCanvas"));
        Press("_ResultScreenController", "BntGiftAction");
        Press("sptMaquina", "CallActivation");
        Wait(1);
        string won = Text("Name");
        Assert.Equal(won, PlayerPrefs.GetString("SelectedCharacter"));
        Assert.Equal(0, PlayerPrefs.GetInt("FIRST_INSTALL", 1));
        Assert.NotNull(Scenario.obj);
        Assert.NotEqual("", PlayerPrefs.GetString("TIMED_RATE_ONETIME"));
        Assert.Equal(PlayerPrefs.GetString("TIMED_RATE_NEXT"), PlayerPrefs.GetString("TIMED_RATE_ONETIME"));

        Press("_ResultScreenController", "UpdateCharacter", "Gameplay");
        Wait(3);
        // Cloned objects take their source's name plus "(Clone)", so the hero's first child names
        // the character won.
        Assert.Equal(won + "(Clone)", Hero.obj.transform.GetChild(0).name);
        Assert.True(Shown("MainTitleCanvas"));
    }

    /// <summary>
    /// A returning player with 120 coins and a best of 30 sees the title at once. Behind it, the
    /// default Chef keeps running on the ground past x = 5.
    /// </summary>
    [Fact]
    public void LaterStartShowsTheTitleWithCoinsWhileTheHeroRunsTheRunway()
    {
        Returning(("TOTAL_COINS", 120), ("bestScore", 30));
        Wait(3);
        Assert.True(Shown("MainTitleCanvas"));
        Assert.Equal("120", Text("CoinsText"));
        Assert.Equal("Chef(Clone)", Hero.obj.transform.GetChild(0).name);
        Assert.True(Hero.obj.isGrounded);
        Assert.True(Hero.obj.transform.localPosition.x > 5);
        Press("_MainTitleScreenController", "StartGame");
        Wait(1);
        Assert.Equal("Best 30", Text("BestText"));
    }

    [Fact]
    public void ARunCountsTilesSpeedsUpAndTurnsTheWorldAtACornerOnATap()
    {
        Returning();
        StartRun();
        float speed = Hero.obj.speed;
        // A corner is expected within 10 seconds of running, by which point the score has passed
        // 5.
        Until(() => Scenario.obj.isCorner, 10, "a corner");
        Assert.True(Game.obj.score > 5);
        // One tap at the corner flips the world and sets the hero running the other way.
        Do("tap");
        Assert.True(FlipWorld.obj.isFlipped);
        Assert.True(Hero.obj.runningInverse);
        Wait(0.5f);
        Assert.True(Hero.obj.isAlive);
        // Half a second later the hero has survived the turn. The size of its speed now exceeds
        // the speed read before the corner, and the score label matches the game's score.
        Assert.True(Math.Abs(Hero.obj.speed) > speed);
        Assert.Equal(Game.obj.score.ToString(), Text("ScoreText"));
    }

    /// <summary>
    /// Without any tap, the hero runs off a corner and dies within 15 seconds, which brings up the
    /// revive offer.
    /// </summary>
    [Fact]
    public void ADeathOffersTheReviveCountdownAndAcceptingRevives()
    {
        Returning();
        StartRun();
        Until(() => !Hero.obj.isAlive, 15, "falling off a corner");
        Until(() => Shown("RevivePopUp"), 2, "the revive offer");
        // The revive countdown starts at 5 and loses one each second.
        Assert.Equal("5", Text("Count"));
        Wait(1);
        Assert.Equal("4", Text("Count"));
        // Accepting revives the hero standing still. It moves again only after the next tap, back
        // on the ground.
        Press("Game", "AceptRevive");
        Assert.True(Hero.obj.isAlive);
        Assert.True(Hero.obj.isStopped);
        Do("tap");
        Wait(0.5f);
        Assert.False(Hero.obj.isStopped);
        Assert.True(Hero.obj.isGrounded);
    }

    [Fact]
    public void GameOverSavesTheBestScoreAddsTheCoinsAndBuildsTheRibbons()
    {
        Returning(("TOTAL_COINS", 40));
        StartRun();
        // At least one coin must be collected, so the coin sum checked below really tests the
        // addition.
        RunTurning(30, () => Game.obj.coins > 0);
        Until(() => !Hero.obj.isAlive, 15, "a death");
        Until(() => Shown("RevivePopUp"), 2, "the revive offer");
        // Score and coins are read before cancelling, since game over must carry exactly these
        // values into the saves.
        int score = Game.obj.score, coins = Game.obj.coins;
        Press("Game", "CancelRevive");
        Wait(2);
        // The best score is saved both in prefs and on the "Best Score 2" leaderboard, and the
        // run's coins are added to the starting 40.
        Assert.Equal(score, PlayerPrefs.GetInt("bestScore"));
        Assert.Equal(score, NPBinding.GameServices.Scores["Best Score 2"]);
        Assert.Equal(40 + coins, PlayerPrefs.GetInt("TOTAL_COINS"));
        Assert.Equal("Best " + score, Text("PlaceWorld"));
        Assert.True(Shown("TimedRibbon"));
        Assert.True(Shown("PurchaseRibbon"));
        // The ribbon counts the coins still missing from 100. With 40 + coins saved, 100 − (40 +
        // coins) = 60 − coins, so 3 coins in the run read "57 coins left".
        Assert.Equal(60 - coins + " coins left", Find("SimpleRibbon").transform.GetChild(0).GetComponent<UnityEngine.UI.Text>().text);

        Press("_ResultScreenController", "LoadScene", "Gameplay");
        Wait(3);
        Assert.True(Shown("MainTitleCanvas"));
    }

    /// <summary>
    /// A timed gift pays 10 to 20 coins and pushes the next gift more than 4 minutes ahead, saved
    /// as a yyyyMMddHHmmss string.
    /// </summary>
    [Fact]
    public void TheTimedGiftGivesCoinsSetsTheNextGiftAndOffersAReminder()
    {
        Results(("TOTAL_COINS", 200));
        Press("TimedRibbon", "ActivateGift");
        Assert.True(Shown("GiftBtn"));
        Press("_ResultScreenController", "BntGiftAction");
        int coins = PlayerPrefs.GetInt("TOTAL_COINS") - 200;
        Assert.InRange(coins, 10, 20);
        Assert.True(DateTime.ParseExact(PlayerPrefs.GetString("TIMED_REWARD_NEXT_UPDATE"), "yyyyMMddHHmmss", null) > DateTime.Now.AddMinutes(4));
        Press("sptGift", "CallActivation");
        Assert.Equal(coins.ToString(), Text("GiftCoins"));
        // The popup text follows the saved next-gift time, so it reads 0 hours and 4 whole minutes
        // left.
        Assert.StartsWith("Free gift in\n0H 4M", Text("Time"));
        // Accepting notifications schedules a reminder with this body and closes the time popup.
        Press("_ResultScreenController", "AceptNotifications");
        Assert.Equal("Touch the screen", NPBinding.NotificationService.Scheduled.Last().AlertBody);
        Assert.False(Shown("PopUpTime"));
        Wait(1);
        // A second later the ribbon shows the same countdown on one line. Pressing the gift again
        // while it runs is expected to throw.
        Assert.StartsWith("Free gift in 0H 4M", Find("TimedRibbon").transform.GetChild(0).GetChild(0).GetComponent<UnityEngine.UI.Text>().text);
        Assert.Throws<ArgumentException>(() => Press("TimedRibbon", "ActivateGift"));
    }

    /// <summary>
    /// Pressing each switch once stores 1 for Music, SFX, Advice, Haptic and GooglePlay but 0 for
    /// Tutorial. For Music and SFX, the stored 1 goes with the sound turned off.
    /// </summary>
    [Fact]
    public void SettingsSwitchesAreKeptAndTheLanguageCycles()
    {
        Returning();
        Wait(2);
        Press("_MainTitleScreenController", "Settings");
        Assert.True(Shown("SettingsCanvas"));
        foreach (string button in new[] { "Music", "SFX", "Advice", "Tutorial", "Haptic", "GooglePlay" })
            Press("_SettingsController", button);
        foreach (string key in new[] { "Music", "SFX", "Advice", "Haptic", "GooglePlay" })
            Assert.Equal(1, PlayerPrefs.GetInt(key));
        Assert.Equal(0, PlayerPrefs.GetInt("Tutorial"));
        Assert.False(Find("MusicGame").GetComponent<AudioSource>().isPlaying);
        Assert.False(SoundsManager.obj.isSFXActive);
        // The first GooglePlay press leaves the player signed out, and a second press signs in.
        Assert.False(NPBinding.GameServices.LocalUser.IsAuthenticated);
        Press("_SettingsController", "GooglePlay");
        Assert.True(NPBinding.GameServices.LocalUser.IsAuthenticated);
        // One press of the language button moves from English to Spanish, stored as Language 1.
        Press("_SettingsController", "Idioma");
        Assert.Equal("Hola", Text("Idiom"));
        Assert.Equal(SystemLanguage.Spanish, EpicTranslator.GetTargetLanguage());
        Assert.Equal(1, PlayerPrefs.GetInt("Language"));
        Do("key escape");
        Assert.False(Shown("SettingsCanvas"));
        Assert.True(Shown("MainTitleCanvas"));
    }

    [Fact]
    public void CreditsShowTheirLinkAndGoBack()
    {
        Returning();
        Wait(2);
        Press("_MainTitleScreenController", "Credits");
        Assert.Equal("More games", Text("More"));
        // The more-games button logs an https address it opens, and Return goes back to the title.
        Assert.Contains("Open URL: https://", Log(() => Press("_CreditsController", "openMoreGames")));
        Press("_CreditsController", "Return");
        Assert.False(Shown("CreditCanvas"));
        Assert.True(Shown("MainTitleCanvas"));
    }

    /// <summary>
    /// The drags read as 80 units per character: −160 from the first character lands on the third
    /// of four, −80 reaches the fourth, and +240 goes back three to the first.
    /// </summary>
    [Fact]
    public void CharacterSelectBrowsesBothCarouselsThenChoosesAndPlays()
    {
        Returning();
        Wait(2);
        Press("_MainTitleScreenController", "LoadScene", "CharacterSelect");
        Wait(2);
        Assert.Equal("Chef", Text("Name"));
        Assert.Equal("Cooks for the whole team", Text("Description"));
        // Dragging the collections strip by −210 switches to the collection whose first character
        // is Cat.
        Do("drag CollectionsContent -210");
        Assert.Equal("Cat", Text("Name"));
        Do("drag CharactersContent -160");
        Assert.Equal("???", Text("Name"));
        Assert.Equal("3/4", Text("Number"));
        Do("drag CharactersContent -80");
        Assert.Equal("Fox", Text("Name"));
        Assert.True(Shown("New"));
        Do("drag CharactersContent 240");
        Assert.Equal("Cat", Text("Name"));
        // Saving keeps the Animals collection and the shown Cat, which then runs in the gameplay
        // scene.
        Press("CharacterSelect", "SaveSelections");
        Wait(3);
        Assert.Equal("Animals", PlayerPrefs.GetString("SelectedCollection"));
        Assert.Equal("Cat(Clone)", Hero.obj.transform.GetChild(0).name);
    }

    /// <summary>
    /// Until a paying store is opened, buying the locked third character fails. No result panel
    /// appears, only the tried index 2 is saved, and the unlock flags stay at 1, which is bit 0.
    /// </summary>
    [Fact]
    public void PurchasesAreNeverPaidButAPaidOneUnlocksTheCharacter()
    {
        Returning();
        Wait(2);
        Press("_MainTitleScreenController", "LoadScene", "CharacterSelect");
        Wait(2);
        Do("drag CharactersContent -160");
        Assert.Equal("???", Text("Name"));
        Assert.Equal("$0.99", Text("Price"));
        Assert.Contains("OnPurchaseFailed", Log(() => Press("CharacterSelect", "SaveSelections")));
        Assert.False(Shown("ResultPanel"));
        Assert.Equal(2, PlayerPrefs.GetInt("UNLOCKED_CHARACTER"));
        Assert.Equal(1, PlayerPrefs.GetInt("Jobs_UNLOCKED_BLIT_FLAGS_1"));
        Assert.Contains("not supported", Log(() => Find("_PurchaseManager").GetComponent<PurchaseManager>().RestorePurchases()), StringComparison.OrdinalIgnoreCase);

        // With a paying store, the same purchase unlocks Pilot: bit 2 gives 1 << 2 = 4, added to
        // the 1 already set, and no hidden bit remains.
        PaidStore.Open(Find("_PurchaseManager").GetComponent<PurchaseManager>());
        Press("CharacterSelect", "SaveSelections");
        Assert.True(Shown("ResultPanel"));
        Assert.Equal("Pilot", Text("Name"));
        Assert.Equal(1 + 4, PlayerPrefs.GetInt("Jobs_UNLOCKED_BLIT_FLAGS_1"));
        Assert.Equal(0, PlayerPrefs.GetInt("Jobs_HIDDEN_BLIT_FLAGS_1"));
        Press("CharacterSelect", "ButtonShare");
        Wait(1.1f);
        Press("CharacterSelect", "ButtonShare");
        Wait(1.1f);
        // Two shares, each followed by a wait of over a second, leave 10 saved coins.
        Assert.Equal(10, PlayerPrefs.GetInt("TOTAL_COINS"));
    }

    /// <summary>
    /// The saved target language is read at start. Spanish shows the Spanish title and best-score
    /// texts, and saving English again brings back the English text.
    /// </summary>
    [Fact]
    public void TextsFollowTheTargetLanguage()
    {
        Returning(("#EpicTranslateTargetLanguage#NorraNia#", "Spanish"), ("Language", 1));
        Wait(2);
        Assert.Equal("Toca para jugar", Text("TapText"));
        Press("_MainTitleScreenController", "StartGame");
        Wait(1);
        Assert.Equal("Récord 0", Text("BestText"));

        Returning(("#EpicTranslateTargetLanguage#NorraNia#", "English"), ("Language", 0));
        Wait(2);
        Assert.Equal("Tap to play", Text("TapText"));
    }

    /// <summary>
    /// While the hero is grounded, the step sound is unmuted. A jump plays its effect once and
    /// mutes the steps within 0.1 seconds.
    /// </summary>
    [Fact]
    public void EffectsPlayOnlyWhenOnStepsWhileGroundedAndMusicFollowsItsSetting()
    {
        Returning();
        StartRun();
        Wait(0.5f);
        AudioSource music = Find("MusicGame").GetComponent<AudioSource>();
        Assert.True(music.isPlaying);
        Assert.False(SoundsManager.obj.steps.mute);
        Do("tap");
        Assert.Equal(1, Played("jump"));
        Wait(0.1f);
        Assert.True(SoundsManager.obj.steps.mute);

        // With SFX and Music stored as 1, both are off: no music plays, the jump makes no sound
        // and the steps are muted even on the ground.
        Returning(("SFX", 1), ("Music", 1));
        StartRun();
        Assert.False(Find("MusicGame").GetComponent<AudioSource>().isPlaying);
        Do("tap");
        Assert.Equal(0, Played("jump"));
        Assert.True(SoundsManager.obj.steps.mute);
        MusicGame game = Find("MusicGame").GetComponent<MusicGame>();
        // SetVolume keeps the volume between 0 and 1, so 3 gives 1 and −1 gives 0.
        game.SetVolume(3);
        Assert.Equal(1, Find("MusicGame").GetComponent<AudioSource>().volume);
        game.SetVolume(-1);
        Assert.Equal(0, Find("MusicGame").GetComponent<AudioSource>().volume);
    }

    /// <summary>
    /// With both rating dates a day in the past and RAITE_APP set, the title asks for a rating once
    /// and clears that flag. SHOW_PROMO_02 shows the promo, which opens character select on Fox and
    /// clears its flag.
    /// </summary>
    [Fact]
    public void TheTitleAsksForARatingWhenDueShowsThePromoAndQuitsOnBack()
    {
        string past = DateTime.Now.AddDays(-1).ToString("yyyyMMddHHmmss");
        Returning(("TIMED_RATE_NEXT", past), ("TIMED_RATE_ONETIME", past), ("RAITE_APP", 1), ("SHOW_PROMO_02", 1));
        int asked = NPBinding.Utility.RateMyApp.TimesAsked;
        Wait(3);
        Assert.Equal(asked + 1, NPBinding.Utility.RateMyApp.TimesAsked);
        Assert.Equal(0, PlayerPrefs.GetInt("RAITE_APP"));
        Assert.True(Shown("PromoNewCharacter"));
        Press("_MainTitleScreenController", "ShowPromo");
        Wait(2);
        Assert.Equal("Fox", Text("Name"));
        Assert.Equal(0, PlayerPrefs.GetInt("SHOW_PROMO_02"));

        // On a plain later start, Escape on the title logs a quit.
        Returning();
        Wait(3);
        Assert.Contains("Quit", Log(() => Do("key escape")));
    }
}
