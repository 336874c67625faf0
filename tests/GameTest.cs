using System;
using System.IO;
using EasyPeasyFirstPersonController;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStub;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts on a fresh engine with the game's build scenes registered and the log captured.</summary>
public abstract class GameTest : IDisposable
{
    readonly TextWriter console = Console.Out;
    protected readonly StringWriter Log = new StringWriter();

    protected GameTest()
    {
        Engine.Reset();
        Console.SetOut(Log);
        GameScenes.Register();
    }

    public void Dispose()
    {
        Engine.Reset();
        Console.SetOut(console);
    }

    protected static void Load(string scene)
    {
        SceneManager.LoadScene(scene);
        Engine.Frame();
    }

    /// <summary>Ground and the player, plus whatever the test adds, loaded as a build scene.</summary>
    protected static FirstPersonController Arena(Action extras = null)
    {
        Engine.AddScene("Arena", () => { GameScenes.Ground(); GameScenes.Player(); extras?.Invoke(); });
        Load("Arena");
        return Object.FindObjectOfType<FirstPersonController>();
    }

    protected static GameObject Spawn(string name, bool ranged, Vector3 at) =>
        Object.Instantiate(GameScenes.EnemyPrefab(name, ranged), at, Quaternion.identity);

    protected static T Find<T>(string name) => GameObject.Find(name).GetComponent<T>();
}
