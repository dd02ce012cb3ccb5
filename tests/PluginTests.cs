using System.IO;
using NoAbomination;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PluginTests : System.IDisposable
{
    const string Settings = "BepInEx/config/zenmera.sulfur.no_abomination.cfg";
    const string Log = "[No Abomination] ";
    readonly StringWriter console = new StringWriter();
    readonly GameObject manager;

    public PluginTests()
    {
        SceneManager.SetActiveScene(SceneManager.CreateScene("Level"));
        manager = new GameObject("Manager");
        Directory.CreateDirectory("BepInEx/config");
        File.Delete(Settings);
        System.Console.SetOut(console);
    }

    public void Dispose()
    {
        Object.Destroy(manager);
        // A step must run so Engine drops the manager's coroutines; the static Engine would
        // otherwise keep scanning in later tests.
        Engine.Run(0.1f);
    }

    void Load()
    {
        manager.AddComponent<Plugin>();
        Engine.Run(0.1f);
    }

    [Fact]
    public void LoadsWithDefaults()
    {
        Transform enemies = new GameObject("Enemies").transform;
        new GameObject("Abomination(Clone)", enemies);
        new GameObject("Ghoul(Clone)", enemies);
        Load();
        Assert.Equal("Ghoul(Clone)", enemies.GetChild(0).name);
        Assert.Equal(Log + "No Abomination loaded.\n", console.ToString());
    }

    [Fact]
    public void ScansActiveSceneEveryHalfSecond()
    {
        // Blank entries and letter case must not matter, and an interval of 0 still gives
        // half-second scans.
        File.WriteAllText(Settings, "BlockedNames = WRAITH, ,gHoUl\nScanIntervalSeconds = 0\nLogRemovals = true");
        new GameObject("Wraith", new GameObject("Ghoul(Clone)", new GameObject("Enemies").transform).transform);
        Load();
        Scene other = SceneManager.CreateScene("Other");
        SceneManager.SetActiveScene(other);
        new GameObject("wraith(Clone)");
        Engine.Run(0.25f);
        Assert.Single(other.GetRootGameObjects());
        Engine.Run(0.25f);
        Assert.Empty(other.GetRootGameObjects());
        // The removal is logged before "loaded", and Wraith goes with its parent unlogged.
        Assert.Equal(Log + "Removing blocked object: Enemies/Ghoul(Clone)\n" + Log + "No Abomination loaded.\n"
            + Log + "Removing blocked object: wraith(Clone)\n", console.ToString());
    }
}
