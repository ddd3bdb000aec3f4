using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test's world: PlayerPrefs in a fresh temporary folder, a new GameData, every scene registered
/// as the example registers it, and the engine stand-in cleared.
/// </summary>
public static class World
{
    public static void Open(string scene = "startAnimation")
    {
        var dir = Path.Combine(Path.GetTempPath(), "trucks-test-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, dir);
        typeof(GameData).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Host.Echo = false;
        Scenes.Register();
        Host.LoadScene(scene);
        Host.Frame();
    }

    public static void Play(params string[] lines)
    {
        foreach (var l in lines) Assert.Null(Player.Run(l));
    }

    public static GameObject Find(string name) => Player.Find(name);
    public static bool Logged(string text) => UnityEngine.Debug.lines.Any(l => l.Contains(text));
}
