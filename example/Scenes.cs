// The host's part of the build scenes: what Unity would read from each scene file when the engine loads it.
// Each builder makes the scene's objects with the game's own components and the settings of the scene; art and
// sound are blank placeholders.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using EpicTranslateTool;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Layer indices. Tiles that bear the hero are put on GroundLayer, and the hero's ground mask
    /// is built from it as 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int GroundLayer = 8, UILayer = 5;
    /// <summary>
    /// In degrees. The tan of this angle is 0.5, the slope of the diamond collider edges built in
    /// TilePiece (0.25 up over 0.5 across).
    /// </summary>
    const float TileAngle = 26.5653f;

    /// <summary>The scroll views of the carousels: content name, and the handlers their drag start and end call.</summary>
    public static readonly Dictionary<string, (Action start, Action end)> ScrollViews = new Dictionary<string, (Action, Action)>();

    /// <summary>The buttons whose state the game sets, by the object and method each calls, found from the pressed object.</summary>
    public static readonly Dictionary<(string target, string method), Func<GameObject, Button[]>> Buttons = new Dictionary<(string, string), Func<GameObject, Button[]>>();

    /// <summary>A new engine with this game's build scenes, PlayerPrefs in the given file, and the first scene loaded.</summary>
    public static void Start(string playerPrefsFile)
    {
        // The registries are static and would otherwise keep delegates bound to objects of the
        // previous engine, so they are emptied with each reset.
        Engine.Reset(playerPrefsFile);
        ScrollViews.Clear();
        Buttons.Clear();
        // Registration order sets the build indices. Gameplay is index 0, and that is the scene
        // LoadScene(0) opens below.
        Engine.AddBuildScene("Assets/Scenes/Gameplay.unity", Gameplay);
        Engine.AddBuildScene("Assets/Scenes/MainTitle.unity", MainTitle);
        Engine.AddBuildScene("Assets/Scenes/Settings.unity", Settings);
        Engine.AddBuildScene("Assets/Scenes/Credits.unity", Credits);
        Engine.AddBuildScene("Assets/Scenes/Results.unity", Results);
        Engine.AddBuildScene("Assets/Scenes/CharacterSelect.unity", CharacterSelect);
        // Each collection scene is built from Character entries given as name, description,
        // unlocked, hidden, new, price level and machine-obtainable.
        Engine.AddBuildScene("Assets/Scenes/Collections/Jobs.unity", () => Collection("Jobs", new[] {
            Character("Chef", "Cooks for the whole team", true, false, false, 0, true),
            Character("Doctor", "Never misses a check-up", false, false, false, 0, true),
            Character("Pilot", "Flies above the clouds", false, true, false, 1, true),
            Character("Astronaut", "Runs on the moon", false, false, false, 3, false) }));
        Engine.AddBuildScene("Assets/Scenes/Collections/Animals.unity", () => Collection("Animals", new[] {
            Character("Cat", "Always lands on its feet", true, false, false, 0, true),
            Character("Dog", "Loyal to the end", false, false, false, 0, true),
            Character("Owl", "Sees in the dark", false, true, false, 1, true),
            Character("Fox", "Quick and clever", false, false, true, 1, false) }));
        // The first build scene is loaded and one frame runs before any command is read.
        SceneManager.LoadScene(0);
        Engine.Frame();
    }

    // ---------------------------------------------------------------- helpers

    static GameObject Make(string name, Transform parent = null, params Type[] components)
    {
        // The listed component types are added by the GameObject constructor. A null parent leaves
        // the object at the root.
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent);
        return go;
    }

    /// <summary>
    /// RectTransform is listed first so every UI object carries it ahead of the requested
    /// components.
    /// </summary>
    static GameObject UI(string name, Transform parent, params Type[] components) =>
        Make(name, parent, new[] { typeof(RectTransform) }.Concat(components).ToArray());

    static T Add<T>(GameObject go) where T : Component => go.AddComponent<T>();

    static Text Label(string name, Transform parent, string text = "", bool translated = false)
    {
        Text t = Add<Text>(UI(name, parent));
        t.text = text;
        // A translated label gets an EpicTranslate component pointed at its own Text.
        if (translated) Add<EpicTranslate>(t.gameObject).textComponent = t;
        return t;
    }

    static GameObject Panel(string name, Transform parent, bool active = true, params Type[] components)
    {
        GameObject go = UI(name, parent, components);
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Buttons carry an Image and a Button. Their interactable and active state is what
    /// Program.Press checks for wired methods.
    /// </summary>
    static GameObject ButtonObject(string name, Transform parent, bool active = true) => Panel(name, parent, active, typeof(Image), typeof(Button));

    /// <summary>
    /// Blank assets that carry only a name. Show reports played clips by these names.
    /// </summary>
    static Sprite Art(string name) => new Sprite { name = name };
    static AudioClip Clip(string name) => new AudioClip { name = name };
    static AudioSource Audio(string name, Transform parent) { AudioSource a = Add<AudioSource>(Make(name, parent)); a.clip = Clip(name); return a; }
    /// <summary>
    /// A fixed list that ignores the pressed object. A later Wire for the same object and method
    /// replaces the earlier list.
    /// </summary>
    static void Wire(string target, string method, params Button[] buttons) => Buttons[(target, method)] = _ => buttons;

    // ---------------------------------------------------------------- Gameplay

    static void Gameplay()
    {
        FontManager fonts = Add<FontManager>(Make("_FontManager"));
        fonts.OgreFont = new Font { name = "Ogre" };
        fonts.DefaultFont = new Font { name = "Default" };

        GameObject music = Make("MusicGame", null, typeof(AudioSource));
        music.GetComponent<AudioSource>().clip = Clip("Music");
        Add<MusicGame>(music);

        SoundsManager sounds = Add<SoundsManager>(Make("SoundsManager"));
        // Every public AudioClip field of SoundsManager gets a clip named after the field, so the
        // sound line of Show names effects by their field names.
        foreach (var field in typeof(SoundsManager).GetFields().Where(f => f.FieldType == typeof(AudioClip))) field.SetValue(sounds, Clip(field.Name));
        sounds.steps = Audio("Steps", sounds.transform);

        EconomySystem economy = Add<EconomySystem>(Make("_EconomySystem"));
        economy.lootBoxPrice = 100;
        RewardSystem rewards = Add<RewardSystem>(Make("_RewardSystem"));
        rewards.videoRewardFrequency = 3;
        rewards.videoRewardCoins = 20;
        // Each row packs four numbers into a Quaternion in x, y, z, w order.
        rewards.timedRewardTable = new List<Quaternion> { new Quaternion(1, 5, 10, 20), new Quaternion(2, 30, 20, 40), new Quaternion(3, 120, 40, 80) };
        rewards.charThreshold = 90;
        rewards.charPrice = 100;
        rewards._economySystem = economy;
        Add<PurchaseManager>(Make("_PurchaseManager"));
        CharacterSystem characters = Add<CharacterSystem>(Make("CharacterSystem"));

        GameObject world = Make("World");
        Add<FlipWorld>(world);
        Make("Tiles", world.transform);
        Scenario scenario = Add<Scenario>(Make("Scenario", world.transform));
        scenario.tilesCombosList = new List<string> { "--c--", "-e--", "-- --", "--#-", "-t--", "-^^-", "-/--", "-cc-" };
        scenario.totTilesDef = 40;
        // The chained assignments give all eight totals the same value, 6.
        scenario.totCornersDef = scenario.totStairsDef = scenario.totTopsDef = scenario.totHolesDef = 6;
        scenario.totDamagesDef = scenario.totEnemiesDef = scenario.totTrapsDef = scenario.totCoinsDef = 6;

        GameObject hero = Make("Hero", world.transform, typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(SpriteBlink));
        // The hero is tagged Player.
        hero.tag = "Player";
        hero.GetComponent<Rigidbody2D>().gravityScale = 1.5f;
        hero.GetComponent<CircleCollider2D>().radius = 0.2f;
        Make("Placeholder", hero.transform, typeof(SpriteRenderer), typeof(Animator));
        CircleCollider2D punch = Add<CircleCollider2D>(Make("PunchArea", hero.transform));
        punch.isTrigger = true;
        punch.radius = 0.2f;
        punch.offset = new Vector2(0.5f, 0);
        Add<PunchArea>(punch.gameObject);
        Shadow heroShadow = Add<Shadow>(Make("Shadow", hero.transform, typeof(SpriteRenderer)));
        heroShadow.ground = Art("Shadow");
        heroShadow.transform.localPosition = new Vector3(0, -0.2f, 0);
        Hero heroScript = Add<Hero>(hero);
        heroScript.iniPos = new Vector3(0.3f, 0.8f, 0);
        // The hero's ground mask selects only layer 8, where TilePiece puts the pieces the hero
        // stands on.
        heroScript.groundLayer = 1 << GroundLayer;
        heroScript.jumpForce = 300;

        GameObject camera = Make("Main Camera", world.transform, typeof(Camera), typeof(CameraBhvr), typeof(CameraShake));
        scenario.mainCamera = camera.GetComponent<Camera>();
        scenario.bg = Make("Bg", camera.transform, typeof(SpriteRenderer));

        Add<TileDestroyer>(Make("TileDestroyer"));
        // The touch controller is set to device input, matching the touches Program feeds in.
        Add<TouchControl>(Make("TouchControl")).isDevice = true;

        // Show lists only root objects named "Canvas", so every scene's UI hangs under one root of
        // that name.
        Transform canvas = UI("Canvas", null).transform;
        GameObject coins = Panel("CoinsPanel", canvas, true, typeof(Animator));
        GameObject score = Panel("Pnl_Score", canvas);
        GameObject pause = ButtonObject("Btn_Pause", canvas);
        Add<Animator>(pause);
        GameObject backPause = Panel("BackPause", canvas);
        Label("Paused", backPause.transform, "Paused", true);
        GameObject revive = Panel("RevivePopUp", canvas, false);
        Label("Title", revive.transform, "Continue?", true);
        Game game = Add<Game>(Make("Game"));
        game.coinsTxt = Label("CoinsText", coins.transform);
        game.scoreTxt = Label("ScoreText", score.transform);
        game.dataTxt = Label("DataText", score.transform);
        game.bestTxt = Label("BestText", score.transform);
        game.contTimeTxt = Label("Count", revive.transform);
        game.contTime = 5;
        game.backPause = backPause;
        game.btn_Pause = pause;
        game.CoinsGO = coins;
        game.pnl_Score = score;
        game.Background = Panel("Background", canvas);
        game.RevivePopUp = revive;
        // These names match the build scene file names registered in Start.
        game.menuTitleSceneName = "MainTitle";
        game.settingsSceneName = "Settings";
        game.creditsSceneName = "Credits";
        game.resultsSceneName = "Results";
        game._rewardSystem = rewards;
        game._economySystem = economy;
        game._characterSystem = characters;
    }

    // ---------------------------------------------------------------- collections

    static Action<Transform> Character(string name, string description, bool unlocked, bool hidden, bool isNew, int priceLevel, bool machine) => parent =>
    {
        GameObject go = Make(name, parent, typeof(SpriteRenderer), typeof(Animator));
        HeroModel model = Add<HeroModel>(go);
        // The object is already parented when this runs, so its Id is its index in the list. In
        // the Jobs collection, Pilot gets 2.
        model.Id = parent.childCount - 1;
        model.Name = name;
        model.Descrip = description;
        model.IsUnlocked = unlocked;
        model.IsHidden = hidden;
        model.IsNew = isNew;
        // Every character has the same price of 100; only priceLevel differs.
        model.Price = 100;
        model.priceLevel = priceLevel;
        model.machineObtain = machine;
        model.RunSnd = Clip(name + "Run");
        model.HitSnd = Clip(name + "Hit");
        model.JumpSnd = Clip(name + "Jump");
        go.GetComponent<SpriteRenderer>().sprite = Art(name);
        // Characters are left inactive after creation.
        go.SetActive(false);
    };

    static void Collection(string name, Action<Transform>[] characters)
    {
        // Root objects of a collection scene carry leading underscores.
        Transform list = Make("_Characters").transform;
        foreach (Action<Transform> add in characters) add(list);

        Image background = Add<Image>(Make("_Background"));
        background.sprite = Art(name + "Background");
        background.color = new Color(0.5f, 0.7f, 1f);
        Make(name + "Scenery", background.transform, typeof(SpriteRenderer));
        Image colour = Add<Image>(Make("_ColorSprite"));
        colour.sprite = Art(name + "Icon");
        colour.color = new Color(1f, 0.8f, 0.3f);

        Transform elements = Make("_Elements").transform;
        // Two passes: side A for regular lines and side B for inverse ones. Each pass makes ten
        // pieces, twenty in all.
        foreach (bool inverse in new[] { false, true })
        {
            string side = inverse ? "B" : "A";
            TilePiece("Tile" + side, Tile.Type.tile, inverse, elements);
            TilePiece("Tile" + side + "Bottom", Tile.Type.bottom, inverse, elements);
            TilePiece("Tile" + side + "Top", Tile.Type.top, inverse, elements);
            TilePiece("Stairs" + side, Tile.Type.stairs, inverse, elements);
            TilePiece("Tile" + side + "Damage", Tile.Type.damage, inverse, elements);
            TilePiece("Corner" + side, Tile.Type.corner, inverse, elements);
            TilePiece("Hole" + side, Tile.Type.hole, inverse, elements);
            TilePiece("Coin" + side, Tile.Type.coin, inverse, elements);
            TilePiece("Enemy1" + side, Tile.Type.enemy, inverse, elements);
            TilePiece("Obstacle1" + side, Tile.Type.trap, inverse, elements);
        }
        GameObject bg = Make("Bg1", elements, typeof(SpriteRenderer));
        bg.GetComponent<SpriteRenderer>().sprite = Art(name + "Bg");
        // The collection background also ends inactive.
        bg.SetActive(false);
    }

    /// <summary>
    /// A point given along a line of tiles (s forward, h up) in the tile's own rotated frame. Tiles sit at 26.57
    /// degrees in the turning world, and each is an isometric diamond whose upper edge lies flat under the hero
    /// on the line it belongs to; an inverse line runs at -53.13 degrees in the world until the world turns.
    /// </summary>
    static Vector2 OnLine(bool inverseLine, float s, float h)
    {
        // A regular line keeps (s, h). An inverse one maps it through [[-0.6, -0.8], [-0.8, 0.6]]
        // before the common rotation.
        Vector2 v = inverseLine ? new Vector2(-0.6f * s - 0.8f * h, -0.8f * s + 0.6f * h) : new Vector2(s, h);
        // Negated so the rotation below turns clockwise by TileAngle.
        double a = -TileAngle * Math.PI / 180;
        // After the rotation, OnLine(false, 1, 0) is about (0.894, -0.447) and OnLine(true, 1, 0)
        // is about (-0.894, -0.447). These run along the two upper diamond edges. The h directions
        // are (0.447, 0.894) and (-0.447, 0.894), square to them.
        return new Vector2((float)(v.x * Math.Cos(a) - v.y * Math.Sin(a)), (float)(v.x * Math.Sin(a) + v.y * Math.Cos(a)));
    }

    /// <summary>
    /// The corners of the rectangle s0..s1 by h0..h1 in line coordinates, given in order around it
    /// and mapped into the tile's local space.
    /// </summary>
    static Vector2[] Box(bool inverseLine, float s0, float s1, float h0, float h1) =>
        new[] { OnLine(inverseLine, s0, h0), OnLine(inverseLine, s1, h0), OnLine(inverseLine, s1, h1), OnLine(inverseLine, s0, h1) };

    static void TilePiece(string name, Tile.Type type, bool inverse, Transform parent)
    {
        GameObject go = Make(name, parent, typeof(SpriteRenderer));
        go.GetComponent<SpriteRenderer>().sprite = Art(name);
        // Coins, enemies and traps sit on top of a tile and stay on layer 0. All other types go on
        // GroundLayer, where the hero's ground mask finds them.
        bool onTop = type == Tile.Type.coin || type == Tile.Type.enemy || type == Tile.Type.trap;
        go.layer = onTop ? 0 : GroundLayer;
        // The solid diamond is 1 wide and 0.5 tall. Holes get none, so nothing holds the hero up
        // there.
        if (!onTop && type != Tile.Type.hole)
            Add<PolygonCollider2D>(go).points = new[] { new Vector2(-0.5f, 0), new Vector2(0, 0.25f), new Vector2(0.5f, 0), new Vector2(0, -0.25f) };
        CircleCollider2D area = Add<CircleCollider2D>(go);
        // Ground pieces and coins have trigger circles. Enemies and traps keep a solid circle.
        area.isTrigger = !onTop || type == Tile.Type.coin;
        // Radius 0.2 for pieces on top, 0.45 for corners and 0.28 for the other ground pieces.
        area.radius = onTop ? 0.2f : type == Tile.Type.corner ? 0.45f : 0.28f;
        // A corner is met on the line before it turns, so its trigger and death bar lie on that line.
        bool approach = type == Tile.Type.corner ? !inverse : inverse;
        // For a regular frame the offset comes to about (0.34, 0.30): 0.1675·0.894 + 0.424·0.447
        // across and -0.1675·0.447 + 0.424·0.894 up.
        area.offset = onTop ? Vector2.zero : OnLine(approach, 0.1675f, 0.424f);
        Tile tile = Add<Tile>(go);
        tile.type = type;
        tile.isInverse = inverse;
        if (onTop)
        {
            // On-top pieces get a kinematic body with no gravity, so they stay where the tile puts
            // them.
            Rigidbody2D rb = Add<Rigidbody2D>(go);
            rb.bodyType = RigidbodyType2D.Kinematic;
            rb.gravityScale = 0;
            Add<Jumpable>(go);
        }
        // Enemies are also tagged "Enemy".
        if (type == Tile.Type.enemy) { go.tag = "Enemy"; Add<Enemy>(go); }
        if (type == Tile.Type.corner) Add<Corner>(go);
        if (type == Tile.Type.corner || type == Tile.Type.hole)
        {
            GameObject bar = Make("DeathBar", go.transform);
            PolygonCollider2D barShape = Add<PolygonCollider2D>(bar);
            barShape.isTrigger = true;
            // Both bars span from 0.8 below the line to 0.1 above it. A corner's bar runs from 0.9
            // to 2.5 along the approach line; a hole's runs from 0 to 0.5.
            barShape.points = type == Tile.Type.corner ? Box(approach, 0.9f, 2.5f, -0.8f, 0.1f) : Box(approach, 0f, 0.5f, -0.8f, 0.1f);
            Add<DeathBar>(bar);
        }
        Shadow shadow = Add<Shadow>(Make("Shadow", go.transform, typeof(SpriteRenderer)));
        // Tile shadows are marked as not the hero's, unlike the Shadow under the hero in Gameplay.
        shadow.isHero = false;
        shadow.ground = Art("Shadow");
        tile.shadowObj = shadow;
        // Every piece ends inactive, including its shadow and any death bar.
        go.SetActive(false);
    }

    // ---------------------------------------------------------------- menus

    static void MainTitle()
    {
        Transform canvas = UI("Canvas", null).transform;
        GameObject title = Panel("MainTitleCanvas", canvas);
        GameObject logo = Panel("Logo", title.transform, true, typeof(Animator));
        GameObject tap = ButtonObject("Tap", title.transform);
        Add<Animator>(tap);
        Label("TapText", tap.transform, "Tap to play", true);
        GameObject settings = ButtonObject("Pnl_Settings", title.transform);
        Add<Animator>(settings);
        Label("SettingsText", settings.transform, "Settings", true);
        GameObject profile = ButtonObject("Pnl_Profile", title.transform);
        Add<Animator>(profile);
        Label("CreditsText", profile.transform, "Credits", true);
        GameObject tutorial = Panel("Tutorial", title.transform);
        GameObject promo = Panel("PromoNewCharacter", title.transform);
        Label("PromoText", promo.transform, "New character!", true);
        GameObject loading = Panel("LoadingPanel", canvas, false, typeof(Animator));
        // FirstRun is built as a prefab rather than a scene object and is handed to the controller
        // below.
        GameObject firstRun = Engine.Prefab("FirstRun");
        Add<FirstRun>(firstRun);

        MainTitleScreenController controller = Add<MainTitleScreenController>(Make("_MainTitleScreenController"));
        controller.MainTitleCanvas = title;
        controller.txt_Score = Label("Score", title.transform);
        controller.LogoGO = logo;
        controller.TapGO = tap;
        controller.Pnl_SettingsGO = settings;
        controller.Pnl_ProfileGO = profile;
        controller.BackgroundGO = Panel("Background", title.transform, true, typeof(Animator));
        controller.FirstRunPrefab = firstRun;
        controller.Tutorial = tutorial;
        controller.txt_How = Label("HowText", tutorial.transform, "How to play", true);
        controller.txt_Ogre = Label("Ogre", tutorial.transform).gameObject;
        controller.WaitTime = 0.5f;
        controller.loadingPanel = loading;
        controller.loadingLogo = Panel("LoadingLogo", loading.transform);
        controller.PromoNewCharacter = promo;
        // The character scene is named by its build scene file name.
        controller.characterScene = "CharacterSelect";
    }

    static void Settings()
    {
        Transform canvas = UI("Canvas", null).transform;
        GameObject panel = Panel("SettingsCanvas", canvas);
        Label("Title", panel.transform, "Settings", true);
        SettingsController settings = Add<SettingsController>(Make("_SettingsController"));
        settings.SettingsCanvas = panel;
        settings.BlueSprite = Art("Blue");
        settings.GraySprite = Art("Gray");
        settings.GoogleOn = Art("GoogleOn");
        settings.GoogleOff = Art("GoogleOff");
        // Each setting is a button with a translated label whose text is the given key.
        GameObject Switch(string name, string key)
        {
            GameObject button = ButtonObject(name, panel.transform);
            Label(name + "Text", button.transform, key, true);
            return button;
        }
        settings.MusicGO = Switch("MusicGO", "Music");
        settings.SFXGO = Switch("SFXGO", "Sound");
        settings.AdviceGO = Switch("AdviceGO", "Reminders");
        settings.TutorialGO = Switch("TutorialGO", "Tutorial");
        settings.HapticGO = Switch("HapticGO", "Vibration");
        settings.GooglePlayGO = ButtonObject("GooglePlayGO", panel.transform);
        UI("Icon", settings.GooglePlayGO.transform, typeof(Image));
        settings.LanguageGO = Switch("LanguageGO", "Language");
        settings.Empty = Panel("Empty", panel.transform);
        settings.txt_Idiom = Label("Idiom", panel.transform);
        settings.Click = Audio("Click", panel.transform);
        settings.Bnt_Back = ButtonObject("Bnt_Back", panel.transform);
        // Flag holders are placed under the settings controller's object. SystemLanguageInt stores
        // the enum's integer and NameLanguage its name, such as "English".
        GameObject Flag(string name, SystemLanguage language, int count)
        {
            LanguageObject flag = Add<LanguageObject>(Make(name, settings.transform));
            flag.Flag = Art(name + "Flag");
            flag.SystemLanguageInt = (int)language;
            flag.NameLanguage = language.ToString();
            flag.Count = count;
            return flag.gameObject;
        }
        // Count follows list order: English 0, Spanish 1.
        settings.Flags = new[] { Flag("English", SystemLanguage.English, 0), Flag("Spanish", SystemLanguage.Spanish, 1) };
    }

    static void Credits()
    {
        Transform canvas = UI("Canvas", null).transform;
        // The credits panel starts inactive.
        GameObject panel = Panel("CreditCanvas", canvas, false);
        CreditsController credits = Add<CreditsController>(Make("_CreditsController"));
        credits.CreditCanvas = panel;
        credits.txt_more = Label("More", panel.transform);
        Label("MusicBy", panel.transform, "Music by", true);
        credits.txt_music = Label("Music", panel.transform, "Free Music Archive");
        Label("TranslationBy", panel.transform, "Translation", true);
        credits.txt_translate = Label("Translate", panel.transform, "Community");
        credits.Bnt_Back = ButtonObject("Bnt_Back", panel.transform);
    }

    /// <summary>A result ribbon: child 0 holds the gift controller, the messages and the gift button.</summary>
    static GameObject Ribbon(string name, bool messagesDirect, int buttonIndex)
    {
        // The ribbon is the first child created under the prefab root, which makes it child 0.
        GameObject prefab = Engine.Prefab("Ribbon" + name, typeof(RectTransform));
        GameObject ribbon = UI(name + "Ribbon", prefab.transform, typeof(Animator), typeof(RibbonGiftController));
        // With messagesDirect the two labels sit on the ribbon itself; otherwise they sit under a
        // Messages child.
        Transform messages = messagesDirect ? ribbon.transform : UI("Messages", ribbon.transform).transform;
        Label("Message", messages);
        Label("Message2", messages);
        while (ribbon.transform.childCount < buttonIndex) UI("Space", ribbon.transform);
        // Gift is the Button on the "Gift" object nested inside GiftButton, not a Button on
        // GiftButton itself.
        ribbon.GetComponent<RibbonGiftController>().Gift = ButtonObject("Gift", UI("GiftButton", ribbon.transform).transform).GetComponent<Button>();
        // The key is the ribbon's name, such as "SimpleRibbon". The function reads Gift from
        // whichever object Press found under that name.
        Buttons[(ribbon.name, "ActivateGift")] = clone => new[] { clone.GetComponent<RibbonGiftController>().Gift };
        return prefab;
    }

    static void Results()
    {
        Transform canvas = UI("Canvas", null).transform;
        GameObject screen = Panel("ResultScreenCanvas", canvas);
        ResultScreenController results = Add<ResultScreenController>(Make("_ResultScreenController"));
        results.ResultScreenCanvas = screen;
        // The assignment stores the panel on the controller and yields it, so its transform can
        // serve as the parent below.
        Transform place = (results.pnl_Place = Panel("Pnl_Place", screen.transform)).transform;
        Label("ScoreTitle", place, "Score", true);
        results.txt_Place = Label("Place", place);
        results.txt_PlaceWorld = Label("PlaceWorld", place);
        results.Pnl_Ribbon = Panel("Pnl_Ribbon", screen.transform);
        results.pnl_Left = Panel("Pnl_Left", screen.transform);
        results.empty = Panel("Empty", screen.transform);
        results.Pnl_SettingsGO = Panel("Pnl_Settings", screen.transform, true, typeof(Animator));
        results.btnOthers = Panel("BtnOthers", screen.transform);
        results.emptySettings = Panel("EmptySettings", screen.transform, false);
        Label("RetryText", ButtonObject("Retry", screen.transform).transform, "Retry", true);
        results.BtnShare = ButtonObject("BtnShare", screen.transform).GetComponent<Button>();
        results.spt_Share = UI("ShareIcon", results.BtnShare.transform, typeof(Image)).GetComponent<Image>();
        results.spt_IosShare = Art("IosShare");
        results.spt_AndroidShare = Art("AndroidShare");
        results.shareCoinsPanel = Panel("ShareCoins", screen.transform);
        results.normalBackground = Panel("NormalBackground", screen.transform);
        results.blackBackground = Panel("BlackBackground", screen.transform);
        results.BlockAds = Panel("BlockAds", screen.transform);
        results.PixelLogo = Panel("Logo", screen.transform);

        GameObject gift = Panel("PanelGift", screen.transform);
        results.panelGift = gift;
        results.sptGift = ButtonObject("sptGift", gift.transform, false);
        results.sptMaquina = ButtonObject("sptMaquina", gift.transform);
        // Both gift sprites get an Animator and an animation-event script pointing back at the
        // results controller.
        foreach (GameObject animated in new[] { results.sptGift, results.sptMaquina })
        {
            Add<Animator>(animated);
            Add<gitfAnimatorEvent>(animated).RSController = results;
        }
        results.sptTap = Label("Tap", gift.transform, "Touch Screen", true).gameObject;
        results.BackBtn = ButtonObject("BackBtn", gift.transform);
        results.GiftBtn = ButtonObject("GiftBtn", gift.transform, false);
        Label("OpenText", results.GiftBtn.transform, "Open", true);
        results.CharacterBtn = ButtonObject("CharacterBtn", gift.transform, false);
        Label("PullText", results.CharacterBtn.transform, "Pull", true);
        results.Flash = Panel("Flash", gift.transform);
        results.ExplotionCoins = Panel("ExplotionCoins", gift.transform);
        results.GlowCoins = Panel("GlowCoins", gift.transform);
        results.GlowCharacter = Panel("GlowCharacter", gift.transform);
        results.Coins = Panel("Coins", gift.transform);
        results.coinsText = Label("GiftCoins", gift.transform).gameObject;
        results.Bnt_GiftAction = Panel("Bnt_GiftAction", gift.transform);
        Label("CollectText", ButtonObject("Collect", results.Bnt_GiftAction.transform).transform, "Collect", true);
        results.Btn_CharacterAction = ButtonObject("Btn_CharacterAction", gift.transform);
        Label("PlayText", results.Btn_CharacterAction.transform, "Play", true);
        results.VideoTxt = Panel("VideoTxt", gift.transform);
        results.Pnl_Character = Panel("Pnl_Character", gift.transform);
        results.nameLabel = Label("Name", gift.transform);
        results.spt_Share2 = UI("ShareIcon2", gift.transform, typeof(Image)).GetComponent<Image>();
        results.CoinsPanel = Panel("CoinsPanel", gift.transform);
        results.txt_coins = Label("Coins", results.CoinsPanel.transform);

        results.popUp = Panel("PopUp", screen.transform, false);
        results.popUpChange = Label("Change", results.popUp.transform, "Already yours! Watch a clip to change it?", true);
        results.popUpTime = Panel("PopUpTime", screen.transform, false);
        results.popUpTextTime = Label("Time", results.popUpTime.transform);
        results.popUpPrice = Panel("PopUpPrice", screen.transform, false);
        Label("RemoveText", results.popUpPrice.transform, "Remove Ads", true);
        results.txt_removePrice = Label("Price", results.popUpPrice.transform);
        results.btnRemoveAds = ButtonObject("BtnRemoveAds", results.popUpPrice.transform).GetComponent<Button>();

        // The two numbers say whether the messages sit directly on the ribbon and at which child
        // index the gift button lands.
        results.RibbonPrefab = Ribbon("Simple", true, 2);
        results.RibbonPrefabGift = Ribbon("Timed", false, 1);
        results.RibbonPrefabGiftCharacter = Ribbon("Character", true, 2);
        results.RibbonPrefabGiftVideo = Ribbon("Video", false, 1);
        results.RibbonPrefabPurchase = Ribbon("Purchase", false, 1);
        results.interstitialRangeLowLimit = 3;
        results.interstitialRangeHighLimit = 5;
        results.coinsShareReward = 10;
        // BntGiftAction passes if either sprite's button is usable. sptGift starts inactive, so at
        // first only sptMaquina can enable it.
        Wire("_ResultScreenController", "BntGiftAction", results.sptGift.GetComponent<Button>(), results.sptMaquina.GetComponent<Button>());
        Wire("_ResultScreenController", "RemoveAdsAction", results.btnRemoveAds);
        Wire("_ResultScreenController", "ButtonShare", results.BtnShare);
    }

    // ---------------------------------------------------------------- character select

    static void CharacterSelect()
    {
        // This scene makes its own purchase, economy and character systems, with the same loot box
        // price of 100 as Gameplay.
        Add<PurchaseManager>(Make("_PurchaseManager"));
        EconomySystem economy = Add<EconomySystem>(Make("_EconomySystem"));
        economy.lootBoxPrice = 100;
        CharacterSystem system = Add<CharacterSystem>(Make("CharacterSystem"));

        Transform canvas = UI("Canvas", null).transform;
        GameObject background = Panel("Background", canvas, true, typeof(Image));
        GameObject loading = Panel("LoadingView", canvas);
        GameObject collections = Panel("Pnl_Collections", canvas);
        GameObject characters = Panel("Pnl_Character", canvas);
        GameObject settings = Panel("Pnl_Settings", canvas);
        GameObject result = Panel("ResultPanel", canvas, false);
        GameObject code = Panel("PopupCode", canvas, false);

        CharacterSelectController select = Add<CharacterSelectController>(Make("CharacterSelect"));
        select.Background = background;
        select.LoadingView = loading;
        select.LogoLoading = Panel("LogoLoading", loading.transform);
        select.loadingTxt = Label("LoadingText", loading.transform, "Loading", true);
        select.panel = Panel("CollectionsContent", collections.transform).GetComponent<RectTransform>();
        select.center = Panel("Center", collections.transform).GetComponent<RectTransform>();
        select.characterPanel = Panel("CharactersContent", characters.transform).GetComponent<RectTransform>();
        select.characterCenter = Panel("CharacterCenter", characters.transform).GetComponent<RectTransform>();
        select.CharacterSelected = Panel("CharacterSelected", characters.transform);
        select.nameLabel = Label("Name", canvas);
        select.descriptionLabel = Label("Description", characters.transform);
        select.numCharacter = Label("Number", canvas);
        select.newCharacter = Panel("New", characters.transform);
        Label("NewText", select.newCharacter.transform, "New character!", true);
        select.PlayBtn = ButtonObject("PlayBtn", characters.transform).GetComponent<Button>();
        select.Continue = Label("Continue", select.PlayBtn.transform, "Play", true).gameObject;
        select.Price = Label("Price", select.PlayBtn.transform).gameObject;
        // Continue and play are the same button.
        select.ContinueButton = select.PlayBtn;
        select.CodeButton = ButtonObject("CodeButton", characters.transform).GetComponent<Button>();
        select.BtnShare = ButtonObject("BtnShare", result.transform).GetComponent<Button>();
        select.spt_Share = UI("ShareIcon", select.BtnShare.transform, typeof(Image)).GetComponent<Image>();
        select.spt_Share2 = UI("ShareIcon2", settings.transform, typeof(Image)).GetComponent<Image>();
        select.spt_IosShare = Art("IosShare");
        select.spt_AndroidShare = Art("AndroidShare");
        select.PixelLogo = Panel("Logo", canvas);
        select.BackBtn = ButtonObject("BackBtn", canvas);
        select.btnOthers = Panel("BtnOthers", settings.transform);
        select.Pnl_Collections = collections;
        select.Pnl_Character = characters;
        select.Pnl_Settings = settings;
        select.resultPanel = result;
        Label("ResultText", result.transform, "New character!", true);
        select.shareCoinsPanel = Panel("ShareCoins", result.transform);
        select.PopupCode = code;
        select.inp_code = UI("Code", code.transform, typeof(InputField)).GetComponent<InputField>();
        select.click = Audio("Click", select.transform);
        select.characterSound = Audio("CharacterSound", select.transform);
        select.newPrize = Audio("NewPrize", select.transform);
        select.coinsShareReward = 10;
        select._characterSystem = system;
        select._economySystem = economy;
        // The promoted collection and character name the Animals collection and its Fox.
        select.collectionPromo = "Animals";
        select.characterPromo = "Fox";

        GameObject collection = Engine.Prefab("Collection", typeof(RectTransform), typeof(Image));
        Label("CollectionName", collection.transform);
        Label("CollectionCount", collection.transform);
        UI("Icon", collection.transform, typeof(Image));
        select.CollectionPreb = collection;
        select.CharacterColPreb = Engine.Prefab("CharacterItem", typeof(RectTransform), typeof(Image));
        // Program.Drag finds these by content name and calls the start handler, then the end
        // handler, around the content motion.
        ScrollViews["CollectionsContent"] = (select.StartDrag, select.EndDrag);
        ScrollViews["CharactersContent"] = (select.CharacterStartDrag, select.CharacterEndDrag);
        Wire("CharacterSelect", "ShowCode", select.CodeButton);
        // The Confirm button is created only here, for the CheckCode check.
        Wire("CharacterSelect", "CheckCode", ButtonObject("Confirm", code.transform).GetComponent<Button>());
        Wire("CharacterSelect", "SaveSelections", select.PlayBtn);
        Wire("CharacterSelect", "ButtonShare", select.BtnShare);
    }

    // ---------------------------------------------------------------- what the screen shows

    /// <summary>The active panels of each canvas, the text of every active Text, then the run's score and coins, and the sound.</summary>
    public static string Show()
    {
        var screen = new StringBuilder();
        var texts = new List<string>();
        // Only active roots named Canvas are read. Each gives one line: the scene name, then the
        // names of its active direct children.
        foreach (LoadedScene scene in LoadedScenes())
            foreach (GameObject root in scene.roots.Where(r => r.activeSelf && r.name == "Canvas"))
            {
                screen.AppendLine("[" + scene.name + "] " + string.Join(", ", root.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name)));
                // Texts from all canvases are gathered first and printed after every panel line.
                Texts(root.transform, "", texts);
            }
        foreach (string line in texts) screen.AppendLine("  " + line);
        if (Game.obj != null)
            screen.AppendLine($"score {Game.obj.score}, coins {Game.obj.coins}" + (Hero.obj != null && Scenario.obj != null && Scenario.obj.isCorner ? ", the hero is at a corner" : ""));
        AudioSource music = GameObject.Find("MusicGame")?.GetComponent<AudioSource>();
        var effects = new List<string>();
        foreach (AudioSource source in LoadedScenes().SelectMany(s => s.roots).SelectMany(r => r.GetComponentsInChildren<AudioSource>()))
        {
            effects.AddRange(source.played.Where(c => c != null).Select(c => c.name));
            // Each source's played list is emptied as it is read, so the next Show reports only
            // clips played since this one.
            source.played.Clear();
        }
        // Volume uses the "0.##" format in the invariant culture: 0.5 prints as "0.5" and 1 as
        // "1".
        screen.AppendLine("sound: music " + (music == null ? "none" : (music.isPlaying ? "playing" : "stopped") + " at volume " + music.volume.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture))
            + ", steps " + (SoundsManager.obj == null ? "none" : SoundsManager.obj.steps.mute ? "muted" : "on")
            + ", effects since the last show: " + (effects.Count == 0 ? "none" : string.Join(", ", effects)));
        return screen.ToString();
    }

    static void Texts(Transform t, string path, List<string> texts)
    {
        foreach (Transform child in t)
        {
            // An inactive child hides its whole subtree. A disabled or empty Text is skipped, but
            // its children are still visited.
            if (!child.gameObject.activeSelf) continue;
            string here = path + child.name;
            Text text = child.GetComponent<Text>();
            // Paths are joined with "/" from the canvas down, such as "Pnl_Score/ScoreText". Line
            // breaks in the text are shown as " / ".
            if (text != null && text.enabled && text.text.Length > 0) texts.Add(here + ": " + text.text.Replace("\n", " / "));
            Texts(child, here + "/", texts);
        }
    }

    static IEnumerable<LoadedScene> LoadedScenes()
    {
        for (int i = 0; i < SceneManager.sceneCountInBuildSettings; i++)
        {
            // The scene name is the file name of the build path without its extension:
            // "Assets/Scenes/Collections/Jobs.unity" gives "Jobs".
            Scene scene = SceneManager.GetSceneByName(System.IO.Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(i)));
            // Loaded scenes are yielded in build index order, each with its root objects.
            if (scene.isLoaded) yield return new LoadedScene { name = scene.name, roots = scene.GetRootGameObjects() };
        }
    }

    struct LoadedScene { public string name; public GameObject[] roots; }
}
