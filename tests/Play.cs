// Plays the game as the example host does: a fresh process (new PlayerPrefs file), its scenes, frames and input.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using EpicTranslateTool;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

static class Play
{
    /// <summary>Starts the game as a new process would, with these saved PlayerPrefs (key, int or string value).</summary>
    public static void Start(params (string key, object value)[] saved)
    {
        string file = Path.GetTempFileName();
        Engine.Reset(file);
        foreach (var (key, value) in saved)
            if (value is int n) PlayerPrefs.SetInt(key, n); else PlayerPrefs.SetString(key, (string)value);
        EpicTranslator.SetTargetLanguage((SystemLanguage)Enum.Parse(typeof(SystemLanguage), PlayerPrefs.GetString("#EpicTranslateTargetLanguage#NorraNia#", "Unknown")));
        // What a new process would start without: the store connection, the loaded dictionary, a signed-in player.
        foreach (string name in new[] { "m_StoreController", "m_StoreExtensionProvider" })
            typeof(PurchaseManager).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        typeof(EpicTranslationHandler).GetField("translationDictionary", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        NPBinding.GameServices.LocalUser.SignOut(null);
        Scenes.Start(file);
    }

    /// <summary>A player who has installed, won the Chef and turned the tutorial off, coming back.</summary>
    public static void Returning(params (string key, object value)[] saved) =>
        Start(new (string, object)[] { ("FIRST_INSTALL", 0), ("Tutorial", 1), ("SHOW_PROMO_02", 0) }.Concat(saved).ToArray());

    public static void Wait(float seconds) => Engine.Run(seconds);
    public static void Do(string command) => Program.Run(command.Split(' '));
    public static void Press(string target, string method, string arg = null) => Program.Run(arg == null ? new[] { "press", target, method } : new[] { "press", target, method, arg });

    public static GameObject Find(string name) => GameObject.Find(name);
    public static bool Shown(string name) => GameObject.Find(name) != null;
    public static string Text(string name) => GameObject.Find(name).GetComponent<Text>().text;
    public static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();

    /// <summary>Lets frames pass until the condition holds, or fails after the given game time.</summary>
    public static void Until(Func<bool> condition, float seconds = 10, string what = "condition")
    {
        for (int i = 0; i < seconds * 60; i++)
        {
            if (condition()) return;
            Engine.Frame();
        }
        Assert.True(condition(), what + " did not come within " + seconds + " s");
    }

    /// <summary>From the title, with the tutorial off: a run under way.</summary>
    public static void StartRun()
    {
        Until(() => Hero.obj.isGrounded && Shown("MainTitleCanvas"), 5, "the title");
        Press("_MainTitleScreenController", "StartGame");
        Until(() => Game.obj.isGameStarted, 2, "the run");
    }

    /// <summary>A run whose lines are made of the given pieces alone (and the corner that ends each).</summary>
    public static void RunOver(string combo, params (string key, object value)[] saved)
    {
        Returning(saved);
        Wait(0.2f);
        Scenario.obj.tilesCombosList = new System.Collections.Generic.List<string> { combo };
        StartRun();
    }

    /// <summary>A run on plain ground that ends at its first corner, on the results screen.</summary>
    public static void Results(params (string key, object value)[] saved)
    {
        RunOver("----", saved);
        Until(() => Shown("RevivePopUp"), 15, "the revive offer");
        Press("Game", "CancelRevive");
        Wait(3);
    }

    /// <summary>Runs on, turning at every corner, until the hero dies (or the time is up).</summary>
    public static void RunTurning(float seconds, Func<bool> stop = null)
    {
        for (int i = 0; i < seconds * 60 && Hero.obj.isAlive && !(stop?.Invoke() ?? false); i++)
        {
            if (Scenario.obj.isCorner) Do("tap");
            Engine.Frame();
        }
    }

    /// <summary>Counts the plays of a sound effect, by the name of its clip.</summary>
    public static int Played(string clip) =>
        SoundsManager.obj.GetComponentsInChildren<AudioSource>().Sum(a => a.played.Count(c => c != null && c.name == clip));

    public static string Log(Action action)
    {
        TextWriter console = Console.Out;
        var log = new StringWriter();
        Console.SetOut(log);
        try { action(); }
        finally { Console.SetOut(console); }
        return log.ToString();
    }
}

/// <summary>A store that takes the payment: only the tests play a paid purchase.</summary>
class PaidStore : IStoreController, IExtensionProvider
{
    readonly IStoreListener listener;
    public ProductCollection products { get; }

    PaidStore(IStoreListener listener, params string[] ids)
    {
        this.listener = listener;
        products = new ProductCollection(ids.Select(id => new Product(new ProductDefinition(id, id, ProductType.NonConsumable), new ProductMetadata("$0.99"), true, true)));
    }

    public static void Open(PurchaseManager manager)
    {
        var store = new PaidStore(manager, PurchaseManager.RemoveAds, PurchaseManager.DoubleCoins, PurchaseManager.UnlockCharacter);
        manager.OnInitialized(store, store);
    }

    public void InitiatePurchase(Product product) => listener.ProcessPurchase(new PurchaseEventArgs(product));
    public T GetExtension<T>() where T : IStoreExtension => default(T);
}
