/*
 * Base fixture for the xUnit test classes. Each test gets its own temporary folder, published
 * through the GAME_DATA_PATH environment variable. The constructor resets the engine and registers
 * the scenes, and Dispose resets it again and deletes the folder. Static helpers find objects by
 * name, read components, logged lines, playing clips and private fields, and compare floats within
 * a tolerance. The variable and the engine state are shared by the whole process, so the assembly
 * attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from a fresh world with its own data folder and the example's scenes.</summary>
public abstract class GameTest : IDisposable
{
    /// <summary>
    /// A new GUID in "N" form (32 hex digits, no dashes) keeps each test's folder separate under
    /// the temp directory.
    /// </summary>
    private readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        // Set first, so the variable is already in place when Engine.Reset and Scenes.Register
        // run.
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataPath);
        Engine.Reset();
        Scenes.Register();
    }

    public void Dispose()
    {
        Engine.Reset();
        // The delete is recursive, so it takes whatever the test wrote; the Exists check covers
        // tests that never created the folder.
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    protected static string DataPath => Environment.GetEnvironmentVariable("GAME_DATA_PATH");

    /// <summary>Starts the game and loads the level straight away; the listed objects stay off.</summary>
    protected static void StartLevel(params string[] off)
    {
        Scenes.Start();
        SceneManager.LoadScene("Level");
        // Each listed name must be found; a missing one gives a null reference on SetActive.
        foreach (string name in off) GameObject.Find(name).SetActive(false);
    }

    protected static void Wait(float seconds) => Engine.Run(seconds);
    protected static GameObject Find(string name) => GameObject.Find(name);
    protected static T Get<T>(string name) => GameObject.Find(name).GetComponent<T>();
    protected static string Text(string name) => Get<TMPro.TextMeshProUGUI>(name).text;
    /// <summary>
    /// Matches a substring against every line logged so far in this run.
    /// </summary>
    protected static bool Logged(string part) => Debug.History.Any(line => line.Contains(part));
    protected static Player Player => Get<Player>("Player");

    protected static T Field<T>(object target, string name)
    {
        // DeclaredOnly limits GetField to one type, so the loop climbs the base types to reach
        // private fields declared on a parent; the cast fails if the value is not a T.
        for (Type t = target.GetType(); t != null; t = t.BaseType)
        {
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.DeclaredOnly);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(name);
    }

    protected static T[] Active<T>() => Engine.Roots.SelectMany(root => root.GetComponentsInChildren<T>()).ToArray();

    protected static bool Playing(string clip) => Active<AudioSource>().Any(a => a.isPlaying && a.clip.name == clip);

    /// <summary>
    /// Inclusive bound: expected 5 and actual 5.004 passes at the default 0.01.
    /// </summary>
    protected static void Near(float expected, float actual, float tolerance = 0.01f)
        => Assert.True(Math.Abs(expected - actual) <= tolerance, $"expected {expected}, got {actual}");
}
