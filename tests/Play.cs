using System;
using System.IO;
using TMPro;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the example's scene as a person would, on a fresh save and a reset engine, and keeps the
/// console to see what reached each service.
/// </summary>
public abstract class Play : IDisposable
{
    private readonly StringWriter console = new StringWriter();
    private readonly TextWriter screen = Console.Out;
    private readonly string save = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));

    protected Play()
    {
        Console.SetOut(console);
        Engine.Reset(save);
    }

    public void Dispose()
    {
        Console.SetOut(screen);
        Environment.SetEnvironmentVariable("LIGHTGAME_AB_CONFIG", null);
        if (Directory.Exists(save))
        {
            Directory.Delete(save, true);
        }
        Assert.DoesNotContain("Exception", Log);
    }

    protected string Log => console.ToString();

    protected GlobalControl Gc => Find("GameController").GetComponent<GlobalControl>();

    /// <summary>Starts the app in that language; overseas, consent is given unless told not to.</summary>
    protected void Start(bool chinese = false, bool consent = true, bool dev = false)
    {
        Environment.SetEnvironmentVariable("LC_ALL", chinese ? "zh_CN.UTF-8" : "en_US.UTF-8");
        Scene.DevBuild = dev;
        Game.Start();
        if (!chinese && consent)
        {
            Tap("gdprPanel", "togglePlayBtn");
            Tap("gdprPanel", "setGDPR");
        }
    }

    /// <summary>Started, with the services up and the first ads loaded.</summary>
    protected void Ready(bool chinese = false, bool dev = false)
    {
        Start(chinese, true, dev);
        Wait(2.5f);
    }

    /// <summary>The app closed and opened again on the same save.</summary>
    protected void Relaunch(bool chinese = false)
    {
        Engine.Reset(save);
        Start(chinese, false);
        Wait(0.1f);
    }

    protected void Tap(string obj, string method, string argument = null) => Game.Tap(obj, method, argument);

    protected void Wait(float seconds) => Engine.Run(seconds);

    protected void Launch()
    {
        Tap("GameController", "StartGame");
        Tap("catapult", "launchNow");
    }

    /// <summary>A short round that ends with the character splatted, up to its game over.</summary>
    protected void Round()
    {
        Launch();
        Wait(0.5f);
        Gc.character.splatted = true;
        Wait(1.7f);
    }

    /// <summary>Collects the plain payout and waits for the scene to restart.</summary>
    protected void Collect()
    {
        Tap("GameController", "giveGameoverMoney", "1");
        Wait(1.1f);
    }

    protected static GameObject Find(string name) => Game.Find(name);

    protected static bool Shown(string name) => Find(name).activeInHierarchy;

    protected static string Text(string name) => Find(name).GetComponent<TextMeshProUGUI>().text;

    protected static T Saved<T>(string id) => ES2.Load<T>(id);

    protected int Count(string text) => Log.Split(text).Length - 1;
}
