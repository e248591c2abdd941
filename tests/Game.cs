using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the Battle scene the way the host does and drives it through the host's commands.
/// </summary>
static class Game
{
    public static readonly string Prefs = Path.Combine(Path.GetTempPath(), "battle-tests-prefs-" + Environment.ProcessId + ".txt");

    /// <summary>A fresh world: saved data dropped unless keepSave, random numbers seeded.</summary>
    public static void Start(bool keepSave = false, int seed = 1)
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Prefs);
        Environment.SetEnvironmentVariable("LANG", "en_US.UTF-8");   // the tests read the English texts
        Engine.Reset();
        if (!keepSave)
            File.Delete(Prefs);
        UnityEngine.Random.InitState(seed);
        BattleScene.Load();
        Engine.Frame();
    }

    public static void Wait(int frames) => Engine.Frames(frames);

    /// <summary>A host command; fails the test when the host reports a problem.</summary>
    public static void Do(string line) => Assert.Equal("", Commands.Run(line));

    public static string Show() => Commands.Run("show");

    /// <summary>Battle, then the zoom: the ad popup and the first skill offer are up.</summary>
    public static void StartRun()
    {
        Do("click Battle");
        Wait(70);
    }

    /// <summary>True when the named object is active in the scene.</summary>
    public static bool Shown(string name) => GameObject.Find(name) != null;

    /// <summary>No script threw since the last Start.</summary>
    public static void NoErrors() => Assert.Empty(Engine.Exceptions);
}
