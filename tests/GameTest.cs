using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Engine state is static: each test starts from a reset engine, a fresh PlayerPrefs file and a new save.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefsPath;

    protected GameTest()
    {
        prefsPath = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N") + ".json");
        Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", prefsPath);
        Engine.Reset();
        GM.SG.Reset();
        GM.state = GM.GameState.Loading;
    }

    /// <summary>A restart of the program: every object gone, PlayerPrefs read again from the file.</summary>
    protected static void Restart()
    {
        Engine.Reset();
    }

    protected static SaveGame LoadSave()
    {
        return (SaveGame)Activator.CreateInstance(typeof(SaveGame), true);
    }

    /// <summary>Runs frames at the host's step until the condition holds; false if it never did within the time.</summary>
    protected static bool RunUntil(Func<bool> done, float seconds = 10f)
    {
        for (float t = 0; t < seconds; t += Commands.DT) {
            if (done()) return true;
            Commands.Frame();
        }
        return done();
    }

    /// <summary>Loads the game scene with the zone at the entrance, as ZoneManager does, and waits until play starts.</summary>
    protected static void EnterZone(string zone, string entrance = "Default")
    {
        Scenes.RegisterAll();
        ZoneManager.nextZone = zone;
        ZoneManager.nextZoneEntrance = entrance;
        Commands.Start("Zone");
        Assert.True(RunUntil(() => GM.state == GM.GameState.Game), "zone " + zone + " did not start");
    }

    /// <summary>What the game logs (standard output) while run runs; run may read the log as it grows.</summary>
    protected static string Logged(Action<StringWriter> run)
    {
        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        try {
            run(log);
        } finally { Console.SetOut(stdout); }
        return log.ToString();
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        if (File.Exists(prefsPath)) File.Delete(prefsPath);
    }
}
