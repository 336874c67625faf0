using System;
using System.Linq;
using EasyPeasyFirstPersonController;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStub;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the engine's part: starts at the menu, clicks Play, then plays the main scene for a short
/// scripted while (walk, look around, attack) and reports once a second of game time.
/// </summary>
public static class Program
{
    public static void Main()
    {
        GameScenes.Register();
        SceneManager.LoadScene("MenuScene");
        Play(0.5f);
        Report();
        Console.WriteLine("> click Play");
        GameObject.Find("PlayButton").GetComponent<Button>().onClick.Invoke();
        Engine.Press(KeyCode.W);
        Play(1.5f);
        Engine.Release(KeyCode.W);
        Console.WriteLine("> look around");
        Engine.SetMouse(3f, 0f);
        Play(0.5f);
        Engine.SetMouse(-3f, 0f);
        Play(0.5f);
        Engine.SetMouse(0f, 0f);
        Console.WriteLine("> attack");
        for (int i = 0; i < 16; i++)
        {
            Engine.Press(KeyCode.Mouse0);
            Play(0.6f);
        }
        Report();
    }

    static void Play(float seconds)
    {
        for (int i = (int)Math.Round(seconds / Engine.FrameTime); i > 0; i--)
        {
            int second = (int)Time.time;
            Engine.Frame();
            if ((int)Time.time > second) Report();
        }
    }

    static void Report()
    {
        var player = Object.FindObjectOfType<FirstPersonController>();
        string health = player != null ? player.GetComponent<DamageableSimple>().currentHealth.ToString() : "-";
        int score = Scoring.Instance != null ? Scoring.Instance.points : 0;
        var texts = Object.FindObjectsOfType<Text>().Select(t => t.text)
            .Concat(Object.FindObjectsOfType<TextMeshProUGUI>().Select(t => t.text)).Where(t => t != "");
        Console.WriteLine($"[{Time.time:0.0}s] {SceneManager.GetActiveScene().name} | health {health} | score {score} | " +
            $"enemies {Object.FindObjectsOfType<Enemy>().Length} | on screen: {string.Join(" / ", texts)}");
    }
}
