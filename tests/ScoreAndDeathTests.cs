/*
 * Checks the score display and the player's death screen in the game scene, including what
 * survives a restart reload.
 */
using EasyPeasyFirstPersonController;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;

public class ScoreAndDeathTests : GameTest
{
    [Fact]
    public void ScoringBuildsItsTextOnceAndShowsThePoints()
    {
        Load("MainScene");
        var scoring = Scoring.Instance;
        var text = Find<Text>("ScoreText");
        Assert.Equal("Score: 0", text.text);
        // Points add as given, negative ones included: 5 and then -2 shows 3.
        scoring.AddPoints(5);
        scoring.AddPoints(-2);
        Assert.Equal("Score: 3", text.text);

        // A second Scoring is removed within a frame, and the first remains the instance.
        new GameObject("Scoring").AddComponent<Scoring>();
        Engine.Frame();
        Assert.Same(scoring, Scoring.Instance);
        Assert.Single(Object.FindObjectsOfType<Scoring>());
    }

    [Fact]
    public void ScoringUsesASceneTextNamedScoreText()
    {
        Text label = null;
        // When the scene already has a Text named ScoreText, Scoring writes to it and builds no
        // Score_Canvas.
        Arena(() =>
        {
            label = new GameObject("ScoreText").AddComponent<Text>();
            new GameObject("Scoring").AddComponent<Scoring>();
        });
        Scoring.Instance.AddPoints(7);
        Assert.Equal("Score: 7", label.text);
        Assert.Null(GameObject.Find("Score_Canvas"));
    }

    [Fact]
    public void PlayerDeathShowsTheDeathScreenAndRestartReloads()
    {
        Load("MainScene");
        var player = GameObject.FindWithTag("Player");
        // An enemy dying leaves the game running, with the cursor locked and no death panel.
        Spawn("Ghoul", false, new Vector3(30f, 0f, 30f)).GetComponent<DamageableSimple>().ApplyDamage(1000f);
        Engine.Frame();
        Assert.Null(GameObject.Find("DeathPanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);

        // The player dying shows "You Died", stops time, unlocks the cursor and makes it visible.
        player.GetComponent<DamageableSimple>().ApplyDamage(1000f);
        Engine.Frame();
        Assert.Equal("You Died", Find<Text>("DeathText").text);
        var canvas = GameObject.Find("DeathScreen_Canvas");
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(CursorLockMode.None, Cursor.lockState);
        Assert.True(Cursor.visible);

        // Restart undoes the pause and the cursor changes at once. The scene reload waits for the
        // next frame and brings a player with full health.
        Find<Button>("RestartButton").onClick.Invoke();
        Assert.Null(GameObject.Find("DeathPanel"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(Cursor.visible);
        Engine.Frame();
        Assert.Equal("MainScene", Engine.ActiveScene);
        Assert.Equal(100f, GameObject.FindWithTag("Player").GetComponent<DamageableSimple>().currentHealth);

        // On a second death, the canvas found before the reload is still there and active, and
        // there is still exactly one DeathPanel.
        GameObject.FindWithTag("Player").GetComponent<DamageableSimple>().ApplyDamage(1000f);
        Engine.Frame();
        Assert.True(canvas.activeSelf);
        Assert.Single(Object.FindObjectsOfType<Image>(), i => i.name == "DeathPanel");
    }
}
