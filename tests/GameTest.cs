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

    public virtual void Dispose()
    {
        Engine.Reset();
        if (File.Exists(prefsPath)) File.Delete(prefsPath);
    }
}
