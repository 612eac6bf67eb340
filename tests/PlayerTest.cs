/*
 * Base class for every test here. The tests share static scene, pool, prefs and analytics state,
 * so parallel runs are disabled. The static constructor runs once to point PlayerPrefs at a temp
 * file and register the scenes. Each test's constructor captures the console into log, clears
 * prefs and Sent, loads Catalogue and runs two frames. Dispose quits the player and restores the
 * 1280x720 resolution and the console.
 */
using System;
using System.IO;
using System.Linq;
using torderex.cybevan.Blocks;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts the program as the start does: the catalogue scene, with nothing saved.</summary>
public abstract class PlayerTest : IDisposable
{
    protected readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    static PlayerTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "blocks-tests-playerprefs.json"));
        Scenes.Register();
    }

    protected PlayerTest()
    {
        Console.SetOut(log);
        PlayerPrefs.DeleteAll();
        Umeng.Analytics.Sent.Clear();
        SceneManager.LoadScene("Catalogue");
        // Two frames let the catalogue start up before the test body runs.
        Program.Frames(2);
    }

    public void Dispose()
    {
        Player.Quit();
        Screen.SetResolution(1280, 720, false);
        Console.SetOut(console);
    }

    protected static void Do(params string[] commands)
    {
        // Each command is split on spaces for Program.Run, so "wait 1.1" becomes ["wait", "1.1"].
        foreach (var command in commands) Program.Run(command.Split(' '));
    }

    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    protected static torderex_BlocksBehaviour Bv => Find<torderex_BlocksBehaviour>();
    protected static string[] Sent(string prefix) => Umeng.Analytics.Sent.Where(s => s.StartsWith(prefix)).ToArray();
    /// <summary>
    /// Reading Point needs a live torderex_BlocksBehaviour in the scene.
    /// </summary>
    protected static (BlocksState, int, int) Point => (Bv.CurrentState, Bv.CurrentModelPartData.partIndex, Bv.CurrentModelPartData.currentStepIndex);

    /// <summary>Opens the Robot (two parts of two steps) and skips its opening show.</summary>
    protected static void OpenRobot() => Do("tap 1", "press skip", "wait 1");
}
