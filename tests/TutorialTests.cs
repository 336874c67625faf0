/*
 * Drives the tutorial scene by pressing keys and teleporting the player, then checks the shared
 * tutorial text object. The tests cover stepping through the story, area messages with their
 * one-shot and hide-on-exit settings, the hint shown when a guard dies and its fallbacks, and the
 * return to the menu when the sacred tree is reached.
 */
using EasyPeasyFirstPersonController;
using TMPro;
using UnityEngine;
using UnityStub;
using Xunit;

public class TutorialTests : GameTest
{
    static TutorialManager LoadTutorial()
    {
        Load("TutorialScene");
        return Object.FindObjectOfType<TutorialManager>();
    }

    /// <summary>
    /// Running 0.1 s after the teleport lets the physics triggers register the entry or exit before
    /// the test asserts.
    /// </summary>
    static void MovePlayer(Vector3 to)
    {
        GameObject.FindWithTag("Player").transform.position = to;
        Engine.Run(0.1f);
    }

    [Fact]
    public void EnterStepsThroughTheStoryThenTheTextHides()
    {
        var tutorial = LoadTutorial();
        var text = tutorial.tutorialText;
        Assert.Equal(tutorial.steps[0], text.text);
        // The text rectangle is the 1920×1080 reference size minus its insets.
        Assert.Equal(1620f, text.rectTransform.rect.width);
        Assert.Equal(1080f - 440f, text.rectTransform.rect.height);

        Engine.Press(KeyCode.Return);
        Engine.Frame();
        Assert.Equal(tutorial.steps[1], text.text);
        // A further frame without a press does not advance the text, so each Return moves exactly
        // one step.
        Engine.Frame();
        Assert.Equal(tutorial.steps[1], text.text);

        // This loop presses once more than is needed to reach the last step. The extra press
        // leaves the last text in place, and about two seconds later the text is hidden and
        // emptied.
        for (int i = 2; i <= tutorial.steps.Length; i++) { Engine.Press(KeyCode.Return); Engine.Frame(); }
        Assert.Equal(tutorial.steps[^1], text.text);
        Engine.Run(1.9f);
        Assert.True(text.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.False(text.gameObject.activeSelf);
        Assert.Equal("", text.text);
    }

    [Fact]
    public void AreaMessageShowsOnceForThePlayerOnly()
    {
        var text = LoadTutorial().tutorialText;
        var area = Object.FindObjectOfType<TutorialAreaTrigger>();
        var crate = new GameObject("Crate");
        crate.AddComponent<BoxCollider>();
        crate.AddComponent<Rigidbody>().useGravity = false;
        // The crate is placed inside the area and kept from falling. It must not show the message,
        // because only the player counts.
        crate.transform.position = new Vector3(2.5f, 1f, 8f);
        Engine.Run(0.1f);
        Assert.NotEqual(area.message, text.text);

        MovePlayer(new Vector3(0f, 0f, 9f));
        Assert.Equal(area.message, text.text);
        // By default, leaving the area does not clear the message.
        MovePlayer(Vector3.zero);
        Assert.Equal(area.message, text.text);
        // After the text is overwritten, re-entering the area leaves it alone, which shows the
        // message fires only once by default.
        text.text = "other";
        MovePlayer(new Vector3(0f, 0f, 9f));
        Assert.Equal("other", text.text);
    }

    [Fact]
    public void AreaMessageRepeatsAndClearsOnExitWhenSoSet()
    {
        var text = LoadTutorial().tutorialText;
        var area = Object.FindObjectOfType<TutorialAreaTrigger>();
        area.oneShot = false;
        area.hideOnExit = true;
        MovePlayer(new Vector3(0f, 0f, 9f));
        Assert.Equal(area.message, text.text);
        MovePlayer(Vector3.zero);
        Assert.False(text.gameObject.activeSelf);
        MovePlayer(new Vector3(0f, 0f, 9f));
        Assert.True(text.gameObject.activeSelf);
        Assert.Equal(area.message, text.text);
    }

    [Fact]
    public void GuardDeathShowsTheSacredTreeHintForItsDuration()
    {
        var text = LoadTutorial().tutorialText;
        var guard = Object.FindObjectOfType<SacredTreeHintOnDeath>();
        // 1000 damage is applied so the guard dies, and the hint appears on the following frame.
        guard.GetComponent<DamageableSimple>().ApplyDamage(1000f);
        Engine.Frame();
        Assert.Equal("Najdi posvátný strom.", text.text);
        Engine.Run(guard.displayDuration - 0.1f);
        Assert.True(text.gameObject.activeSelf);
        Engine.Run(0.2f);
        Assert.False(text.gameObject.activeSelf);
    }

    [Fact]
    public void HintFallsBackToItsOwnTextThenToTheLog()
    {
        // These components are created outside the tutorial scene. The one with a fallback writes
        // the hint there, while the bare one can only log it.
        var fallback = new GameObject("Fallback").AddComponent<TextMeshProUGUI>();
        var withText = new GameObject("A").AddComponent<SacredTreeHintOnDeath>();
        withText.fallbackText = fallback;
        var bare = new GameObject("B").AddComponent<SacredTreeHintOnDeath>();
        Object.Destroy(withText.gameObject);
        Object.Destroy(bare.gameObject);
        Engine.Frame();
        Assert.Equal(withText.message, fallback.text);
        Assert.Contains("[SacredTreeHintOnDeath] Najdi posvátný strom.", Log.ToString());
        Engine.Run(withText.displayDuration + 0.1f);
        Assert.False(fallback.gameObject.activeSelf);
    }

    [Fact]
    public void ReachingTheSacredTreeReturnsToTheMenuOnce()
    {
        LoadTutorial();
        MovePlayer(new Vector3(0f, 0f, 30f));
        // Stepping out of the tree area and back in must not trigger it a second time.
        MovePlayer(new Vector3(0f, 0f, 20f));
        MovePlayer(new Vector3(0f, 0f, 30f));
        Engine.Run(1.5f);
        Assert.Equal("TutorialScene", Engine.ActiveScene);
        Engine.Run(0.3f);
        Assert.Equal("MenuScene", Engine.ActiveScene);
        // Splitting on the log line and skipping the first piece leaves one piece per occurrence,
        // so Single proves the line was logged exactly once.
        Assert.Single(Log.ToString().Split("Hráč našel posvátný strom.")[1..]);
    }
}
