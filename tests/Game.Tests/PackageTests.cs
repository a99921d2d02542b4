/*
 * Exercises scripts that depend on engine services and other libraries: asset bundle loading from
 * the working directory, a persistent vignetting blink singleton, and two visual-scripting
 * instructions. Each test resets EngineLoop and sets up scenes, files or saved slots. It then
 * checks logs, active states, global settings or the active scene after frames are run. Logs
 * collects every engine log message, so outcomes reported only as messages can be asserted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Beautify.Universal;
using GameCreator.Runtime.Common;
using GameCreator.Runtime.VisualScripting;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PackageTests
{
    /// <summary>
    /// Subscribes a handler that records each message as type, colon, message in arrival order, so
    /// logs.Last() is the newest.
    /// </summary>
    static List<string> Logs()
    {
        var logs = new List<string>();
        Application.logMessageReceived += (message, stack, type) => logs.Add(type + ": " + message);
        return logs;
    }

    [Fact]
    public void AssetBundleLoaderActivatesTargetOnlyForALoadableBundleFile()
    {
        EngineLoop.Reset();
        var logs = Logs();
        var target = new GameObject("Unlocked");
        target.SetActive(false);
        var loader = new GameObject("Loader").AddComponent<AssetBundleLoader>();
        loader.targetGameObject = target;

        // The loader looks for a file named mybundle in the current directory. The test therefore
        // works in a fresh temporary directory and restores the old one in finally.
        string previous = Directory.GetCurrentDirectory();
        string dir = Directory.CreateTempSubdirectory("bundle-test").FullName;
        try
        {
            Directory.SetCurrentDirectory(dir);
            string path = Path.Combine(Directory.GetCurrentDirectory(), "mybundle");
            loader.CheckAndLoadAssetBundle();
            Assert.Equal("Warning: Asset bundle file does not exist at: " + path, logs.Last());

            // A file that exists but is not a bundle logs an error and leaves the target inactive.
            File.WriteAllText(path, "not a bundle");
            loader.CheckAndLoadAssetBundle();
            Assert.Equal("Error: Failed to load the asset bundle.", logs.Last());
            Assert.False(target.activeSelf);

            // Only content the bundle loader accepts activates the target.
            File.WriteAllText(path, "UnityFS\0\0\0\0\u0006");
            loader.CheckAndLoadAssetBundle();
            Assert.Equal("Log: Asset bundle loaded successfully.", logs.Last());
            Assert.True(target.activeSelf);
        }
        finally
        {
            Directory.SetCurrentDirectory(previous);
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void VignettingBlinkManagerIsOneSurvivingInstanceAndBlinksInHoldsAndOut()
    {
        EngineLoop.Reset();
        var manager = new GameObject("Blink").AddComponent<VignettingBlinkManager>();
        var duplicate = new GameObject("Blink 2").AddComponent<VignettingBlinkManager>();
        // Loading another scene leaves only the first manager alive: the second is destroyed and
        // Instance points at the first.
        SceneManager.LoadScene("Next");
        EngineLoop.Step();
        Assert.True(manager != null);
        Assert.True(duplicate == null);
        Assert.Same(manager, VignettingBlinkManager.Instance);

        var blink = BeautifySettings.settings.vignettingBlink;
        // The blink turns the override on and rises from 0 to 1 over about a second. It holds,
        // then falls back to 0 over about another second.
        VignettingBlinkManager.Instance.StartVignettingBlink();
        Assert.Equal(0f, blink.value);
        Assert.True(blink.overrideState);
        EngineLoop.Run(0.5f);
        Assert.InRange(blink.value, 0.45f, 0.55f);
        EngineLoop.Run(0.6f);
        Assert.Equal(1f, blink.value);
        EngineLoop.Run(0.8f); // held until about 2 s
        Assert.Equal(1f, blink.value);
        EngineLoop.Run(0.6f);
        Assert.InRange(blink.value, 0.4f, 0.6f);
        EngineLoop.Run(0.6f);
        Assert.Equal(0f, blink.value);
    }

    [Fact]
    public void EnableChildrenUpToShowsTheFirstFlooredAmountAndHidesTheRest()
    {
        EngineLoop.Reset();
        var parent = new GameObject("Parent");
        var children = Enumerable.Range(0, 4).Select(i => new GameObject("Child " + i)).ToArray();
        foreach (var child in children) child.transform.SetParent(parent.transform);
        children[1].SetActive(false);

        // With no parent set, the instruction completes without changing any child, including the
        // one already inactive.
        var missing = new InstructionEnableChildrenUpTo();
        EngineLoop.SetField(missing, "amount", new PropertyGetDecimal(0));
        Assert.True(missing.Schedule(new Args(parent)).IsCompleted);
        Assert.Equal(new[] { true, false, true, true }, children.Select(c => c.activeSelf));

        var instruction = new InstructionEnableChildrenUpTo();
        EngineLoop.SetField(instruction, "parent", new PropertyGetGameObject(parent));
        // 2.9 is floored to 2, so the first two children are shown, the formerly inactive second
        // child among them, and the rest hidden.
        EngineLoop.SetField(instruction, "amount", new PropertyGetDecimal(2.9));
        Assert.True(instruction.Schedule(new Args(parent)).IsCompleted);
        Assert.Equal(new[] { true, true, false, false }, children.Select(c => c.activeSelf));
    }

    /// <summary>
    /// Looks for the hard-load runner among the scene roots through EngineLoop's non-public
    /// RootObjects method.
    /// </summary>
    static bool RunnerExists() =>
        ((IEnumerable<GameObject>)typeof(EngineLoop).GetMethod("RootObjects", BindingFlags.NonPublic | BindingFlags.Static)
            .Invoke(null, null)).Any(go => go.name == "[HardLoad Runner]");

    [Fact]
    public void HardLoadMutesShowsLoadingSceneForMinimumUnscaledTimeThenLoadsSlotAndRestores()
    {
        EngineLoop.Reset();
        // Scene 3 is saved to slot 5 before switching to scene 1, so the later load of slot 5
        // should end in scene 3.
        SceneManager.LoadScene(3);
        Singleton<SaveLoadManager>.Instance.Save(5);
        SceneManager.LoadScene(1);
        var levelObject = new GameObject("Level 1 object");
        AudioListener.volume = 0.7f;
        // A zero time scale shows that the minimum wait runs on unscaled time.
        Time.timeScale = 0f;

        var hardLoad = new InstructionCommonHardLoad();
        EngineLoop.SetField(hardLoad, "m_LoadingScene", new PropertyGetScene(2));
        EngineLoop.SetField(hardLoad, "m_SaveSlot", new PropertyGetInteger(5));
        // Scheduling switches to loading scene 2 right away, destroys the level's objects and
        // mutes audio.
        Assert.True(hardLoad.Schedule(new Args(levelObject)).IsCompleted);
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.True(levelObject == null);
        Assert.Equal(0f, AudioListener.volume);

        // At 1/60 s a frame, 114 steps are 1.9 s and the loading scene still shows. Eight more
        // make about 2.03 s, after which slot 5's scene is loaded, volume 0.7 is back and the
        // runner is gone.
        for (int i = 0; i < 114; i++) EngineLoop.Step(); // 1.9 s unscaled
        Assert.Equal(2, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0f, AudioListener.volume);
        Assert.True(RunnerExists());

        for (int i = 0; i < 8; i++) EngineLoop.Step();
        Assert.Equal(3, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(0.7f, AudioListener.volume);
        Assert.False(RunnerExists());
    }
}
