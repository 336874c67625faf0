/*
 * Checks a set of sample behaviours: a demo camera controller and rotator, archer props driven by
 * animator state behaviours, a flying arrow, a spine-following proxy and a dropdown readout. Each
 * is built by hand on bare GameObjects, with private fields filled by reflection, and then driven
 * by key presses or elapsed time.
 */
using System.Reflection;
using GalriDex;
using TMPro;
using UnityEngine;
using UnityStub;
using Xunit;

public class SampleTests : GameTest
{
    /// <summary>
    /// Writes a private instance field by name. GetField returns null for a name that is missing or
    /// public, and SetValue on that null then throws NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Presses the key and runs one frame so the behaviour's Update sees it.
    /// </summary>
    static void Press(KeyCode key)
    {
        Engine.Press(key);
        Engine.Frame();
    }

    [Fact]
    public void CopperDemoMovesTheCameraSwapsSetsAndTogglesBows()
    {
        var sets = new[] { new GameObject("Set0"), new GameObject("Set1"), new GameObject("Set2") };
        var bows = new[] { new GameObject("Bow0").AddComponent<Animation>(), new GameObject("Bow1").AddComponent<Animation>() };
        var demo = new GameObject("DemoCamera").AddComponent<LPA_Copper_Demo_Controller>();
        demo.sets = sets;
        demo.bows = bows;
        Engine.Frame();
        // Only the first set is active at the start.
        Assert.Equal(new[] { true, false, false }, System.Array.ConvertAll(sets, s => s.activeSelf));

        // The camera ends at x = -6 after five left presses and at x = 8 after nine right ones.
        for (int i = 0; i < 5; i++) Press(KeyCode.LeftArrow);
        Assert.Equal(-6f, demo.transform.position.x);
        for (int i = 0; i < 9; i++) Press(KeyCode.RightArrow);
        Assert.Equal(8f, demo.transform.position.x);

        // Three up presses and one down leave only the second set active, with the camera at y =
        // -5.
        for (int i = 0; i < 3; i++) Press(KeyCode.UpArrow);
        Press(KeyCode.DownArrow);
        Engine.Frame();
        Assert.Equal(new[] { false, true, false }, System.Array.ConvertAll(sets, s => s.activeSelf));
        Assert.Equal(-5f, demo.transform.position.y);

        // Space toggles both bow animations together, first on and then off.
        Press(KeyCode.Space);
        Assert.True(bows[0].isPlaying && bows[1].isPlaying);
        Press(KeyCode.Space);
        Assert.False(bows[0].isPlaying || bows[1].isPlaying);
    }

    [Fact]
    public void RotatorTurnsSixtyDegreesASecond()
    {
        var rotator = new GameObject("Bow").AddComponent<LPA_Copper_Demo_Rotator>();
        // After one second, forward is (0.866, 0, 0.5), the sine and cosine of 60 degrees, so it
        // has turned 60 degrees about y.
        Engine.Run(1f);
        Assert.Equal(0.866f, rotator.transform.forward.x, 2);
        Assert.Equal(0.5f, rotator.transform.forward.z, 2);
    }

    [Fact]
    public void ArcherBehavioursMoveThePropsAfterTheirDelay()
    {
        var archer = new GameObject("Archer");
        var animator = archer.AddComponent<Animator>();
        var props = archer.AddComponent<HumanArcherController>();
        props.arrowInHand = new GameObject("ArrowInHand");
        props.bowInHand = new GameObject("BowInHand");
        props.bowOnBack = new GameObject("BowOnBack");
        props.arrowInHand.SetActive(false);
        props.bowInHand.SetActive(false);

        // Both behaviours act after their 0.3 s delay, not on state entry. At 0.25 s nothing has
        // moved; at 0.35 s the arrow and bow are in hand and the bow is off the back.
        var getArrow = ScriptableObject.CreateInstance<HumanArcherGetArrowSMB>();
        getArrow.getArrowDelay = 0.3f;
        var unsheathe = ScriptableObject.CreateInstance<HumanArcherUnsheatheBowSMB>();
        unsheathe.delay = 0.3f;
        getArrow.OnStateEnter(animator, default, 0);
        unsheathe.OnStateEnter(animator, default, 0);
        Engine.Run(0.25f);
        Assert.False(props.arrowInHand.activeSelf || props.bowInHand.activeSelf);
        Engine.Run(0.1f);
        Assert.True(props.arrowInHand.activeSelf && props.bowInHand.activeSelf);
        Assert.False(props.bowOnBack.activeSelf);

        // Switching the action to Sheathe reverses the swap after the same delay.
        unsheathe.action = UnsheatheAction.Sheathe;
        unsheathe.OnStateEnter(animator, default, 0);
        Engine.Run(0.35f);
        Assert.True(props.bowOnBack.activeSelf);
        Assert.False(props.bowInHand.activeSelf);

        var trigger = ScriptableObject.CreateInstance<HumanArcherTriggerSMB>();
        trigger.triggerToAdd = "Shoot";
        // The trigger behaviour sets the named trigger, read back here with GetBool.
        trigger.OnStateEnter(animator, default, 0);
        Assert.True(animator.GetBool("Shoot"));
    }

    [Fact]
    public void ArcherArrowFliesForwardThenGoesAndTheSpineKeepsItsOffset()
    {
        var arrow = new GameObject("Arrow");
        // Turned 90 degrees about y, the arrow faces +x and covers about 30 units in the first
        // second; by 2.05 s it has been destroyed.
        arrow.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        arrow.AddComponent<HumanArcherArrow>();
        Engine.Run(1f);
        Assert.Equal(30f, arrow.transform.position.x, 0);
        Engine.Run(1.05f);
        Assert.False(arrow);

        var spine = new GameObject("Spine");
        spine.transform.rotation = Quaternion.Euler(10f, 0f, 0f);
        var proxy = new GameObject("SpineProxy");
        // In Unity, adding a component while the object is inactive defers its Awake and OnEnable
        // until SetActive(true), which here comes after the private originalSpine is filled.
        proxy.SetActive(false);
        Set(proxy.AddComponent<SpineProxy>(), "originalSpine", spine.transform);
        proxy.SetActive(true);
        proxy.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Engine.Frame();
        // The spine should end with the proxy's rotation applied on top of its own 10-degree tilt.
        // Comparing ToString output rounds both vectors the same way.
        var expected = Quaternion.Euler(0f, 90f, 0f) * Quaternion.Euler(10f, 0f, 0f) * Vector3.forward;
        Assert.Equal(expected.ToString(), spine.transform.forward.ToString());
    }

    [Fact]
    public void DropdownSampleWritesTheValuesOrTheError()
    {
        var sample = new GameObject("Sample").AddComponent<DropdownSample>();
        var text = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        var plain = new GameObject("Plain").AddComponent<TMP_Dropdown>();
        var withPlaceholder = new GameObject("WithPlaceholder").AddComponent<TMP_Dropdown>();
        Set(sample, "text", text);
        Set(sample, "dropdownWithoutPlaceholder", plain);
        Set(sample, "dropdownWithPlaceholder", withPlaceholder);
        plain.value = 2;
        // A value of -1 on the placeholder dropdown means nothing is chosen, which gives the
        // error. Once it is 1, the text lists the value of the dropdown without a placeholder
        // first, then the other.
        withPlaceholder.value = -1;
        sample.OnButtonClick();
        Assert.Equal("Error: Please make a selection", text.text);
        withPlaceholder.value = 1;
        sample.OnButtonClick();
        Assert.Equal("Selected values:\n2 - 1", text.text);
    }
}
