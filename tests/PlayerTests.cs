/*
 * Drives the first-person player with simulated keys and mouse, then checks movement, attacks, HUD
 * images and logged sounds. Click presses the left mouse button and runs one frame so the press is
 * read. Tests that listen to the controller's static events detach in a finally block so later
 * tests are not affected.
 */
using System;
using EasyPeasyFirstPersonController;
using UnityEngine;
using UnityEngine.UI;
using UnityStub;
using Xunit;
using Object = UnityEngine.Object;

public class PlayerTests : GameTest
{
    static void Click()
    {
        Engine.Press(KeyCode.Mouse0);
        Engine.Frame();
    }

    [Fact]
    public void WalkingMovesThePlayerWithFootstepsAndAttacksHitWhatIsInFront()
    {
        var player = Arena();
        int steps = 0, attacks = 0;
        DamageableSimple hit = null;
        Action onStep = () => steps++, onAttack = () => attacks++;
        Action<DamageableSimple> onHit = d => hit = d;
        FirstPersonController.OnFootstep += onStep;
        FirstPersonController.OnAttackStarted += onAttack;
        FirstPersonController.OnEnemyHit += onHit;
        try
        {
            // One second of W moves the player about 5 units and gives 3 footsteps; a further idle
            // second adds none.
            Engine.Press(KeyCode.W);
            Engine.Run(1f);
            Engine.Release(KeyCode.W);
            Assert.InRange(player.transform.position.z, 4.5f, 5.5f);
            Assert.Equal(3, steps);
            Engine.Run(1f);
            Assert.Equal(3, steps);

            // The first click hits a ghoul 2 units ahead for 25 damage. A click on the very next
            // frame starts no attack, and one after 0.5 s lands again, taking health from 75 to
            // 50.
            var enemy = Spawn("Ghoul", false, player.transform.position + new Vector3(0f, 0f, 2f)).GetComponent<DamageableSimple>();
            Click();
            Assert.Equal(1, attacks);
            Assert.Same(enemy, hit);
            Assert.Equal(75f, enemy.currentHealth);
            Click();
            Assert.Equal(1, attacks);
            Assert.Equal(75f, enemy.currentHealth);
            Engine.Run(0.5f);
            Click();
            Assert.Equal(50f, enemy.currentHealth);
        }
        finally
        {
            FirstPersonController.OnFootstep -= onStep;
            FirstPersonController.OnAttackStarted -= onAttack;
            FirstPersonController.OnEnemyHit -= onHit;
        }
    }

    [Fact]
    public void MouseTurnsTheBodyAndTiltsTheCameraWithinLimits()
    {
        var player = Arena();
        // One frame of mouse movement turns the body to face +x. The vertical 200 would overshoot,
        // so pitch is held at 80 degrees, giving forward.y = sin 80° ≈ 0.985.
        Engine.SetMouse(45f, 200f);
        Engine.Frame();
        Engine.SetMouse(0f, 0f);
        Assert.Equal(1f, player.transform.forward.x, 3);
        Assert.Equal(MathF.Sin(80f * Mathf.Deg2Rad), player.cameraTransform.forward.y, 3);
    }

    [Fact]
    public void SpaceJumpsOnlyFromTheGround()
    {
        var player = Arena();
        Engine.Run(0.2f);
        Engine.Press(KeyCode.Space);
        Engine.Run(0.25f);
        // This second press comes 0.25 s after the first, while the player is airborne. A peak
        // between 1 and 1.4 shows it added no lift, and the player is back at height 0 within 60
        // frames.
        Engine.Press(KeyCode.Space);
        float top = 0f;
        for (int i = 0; i < 60; i++) { Engine.Frame(); top = Math.Max(top, player.transform.position.y); }
        Assert.InRange(top, 1f, 1.4f);
        Assert.Equal(0f, player.transform.position.y, 1);
    }

    [Fact]
    public void DamageToThePlayerFlashesRedAndHitsOnEnemiesFlashTheCentre()
    {
        Load("MainScene");
        var flash = Find<Image>("HitIndicator");
        var marker = Find<Image>("EnemyHitIndicator");
        var enemy = Spawn("Ghoul", false, new Vector3(0f, 0f, 2f)).GetComponent<DamageableSimple>();
        // Damage to an enemy leaves the red flash clear. Only damage to the player sets it, to an
        // alpha of 0.6 to 0.8, and it is back to 0 within 0.25 s.
        enemy.ApplyDamage(10f);
        Engine.Frame();
        Assert.Equal(0f, flash.color.a);

        GameObject.FindWithTag("Player").GetComponent<DamageableSimple>().ApplyDamage(10f);
        Engine.Frame();
        Assert.InRange(flash.color.a, 0.6f, 0.8f);
        Engine.Run(0.25f);
        Assert.Equal(0f, flash.color.a);

        // A click on the ghoul 2 units ahead lights the centre marker at an alpha of 0.7 to 0.9,
        // and it is clear again after 0.2 s.
        Assert.Equal(0f, marker.color.a);
        Click();
        Assert.InRange(marker.color.a, 0.7f, 0.9f);
        Engine.Run(0.2f);
        Assert.Equal(0f, marker.color.a);
    }

    [Fact]
    public void AttackSwingsTheRightHandAndPlaysItsFrames()
    {
        Load("MainScene");
        var left = Find<Image>("Hand_Left");
        var right = Find<Image>("Hand_Right");
        // Two textureless sprites are set as the swing frames so they can be told apart from the
        // resting sprite.
        var frames = new[] { Sprite.Create(null, default, default, 1f), Sprite.Create(null, default, default, 1f) };
        Object.FindObjectOfType<HandUI>().handFrames = frames;
        var rest = right.rectTransform.anchoredPosition;
        var sprite = right.sprite;
        // The left hand mirrors the right across the centre.
        Assert.Equal(-rest.x, left.rectTransform.anchoredPosition.x);

        Click();
        // 0.08 s into the swing, the right hand is 15 to 24 units up and shows a swing frame; 0.23
        // s in, it is back at rest with its own sprite.
        Engine.Run(0.08f);
        Assert.InRange(right.rectTransform.anchoredPosition.y - rest.y, 15f, 24f);
        Assert.Contains(right.sprite, frames);
        Engine.Run(0.15f);
        Assert.Equal(rest.y, right.rectTransform.anchoredPosition.y);
        Assert.Same(sprite, right.sprite);

        // With a 1 s swing, a second click comes 0.55 s into the first swing; 1.1 s after that
        // click, the hand and sprite are back at rest.
        Object.FindObjectOfType<HandUI>().attackAnimDuration = 1f;
        Engine.Run(0.3f);
        Click();
        Engine.Run(0.55f);
        Click();
        Engine.Run(1.1f);
        Assert.Equal(rest.y, right.rectTransform.anchoredPosition.y);
        Assert.Same(sprite, right.sprite);
    }

    [Fact]
    public void ReticleRingFollowsTheCooldownAndTheDotShowsReady()
    {
        Load("MainScene");
        var ring = Find<Image>("RadialFill");
        var dot = Find<Image>("CenterDot");
        Click();
        // The ring fills over the cooldown: 0.25 s in it is at 0.5, which fits a cooldown of about
        // 0.5 s. The dot stays dimmed to 0.6 until the ring is full.
        Engine.Run(0.25f);
        Assert.Equal(0.5f, ring.fillAmount, 1);
        Assert.Equal(0.6f, dot.color.a);
        Engine.Run(0.3f);
        Assert.Equal(1f, ring.fillAmount);
        Assert.Equal(1f, dot.color.a);

        // Reloading the scene leaves a single cooldown canvas, not a second copy.
        Load("MainScene");
        Assert.Single(Object.FindObjectsOfType<Canvas>(), c => c.name == "AttackCooldown_Canvas");
    }

    [Fact]
    public void SoundsPlayForStepsAttacksDeathsAndEnemyAttacks()
    {
        Load("MainScene");
        Engine.Press(KeyCode.W);
        Engine.Run(0.5f);
        Engine.Release(KeyCode.W);
        // Footsteps use footstep_1 or footstep_2 at volume 0.7 and a pitch between 0.92 and 1.08,
        // played in 2D. The player's source keeps that varied pitch until the attack sound sets it
        // back to 1.
        Assert.Matches(@"\[Audio\] footstep_[12] volume 0\.7 pitch (0\.9[2-9]|1(\.0[0-8])?)\b.* 2D", Log.ToString());
        var source = GameObject.FindWithTag("Player").GetComponent<AudioSource>();
        Assert.InRange(source.pitch, 0.92f, 1.08f);

        Click();
        Assert.Contains("[Audio] attack volume 0.9 pitch 1 2D", Log.ToString());
        Assert.Equal(1f, source.pitch);

        var enemy = Spawn("Ghoul", false, new Vector3(3f, 0f, 6f));
        // OnAttackAnimation is invoked directly as a delegate, which runs its subscribers. The
        // enemy attack and death sounds are logged at the enemy's position instead of in 2D.
        Enemy.OnAttackAnimation(enemy.GetComponent<Enemy>());
        Assert.Contains("[Audio] enemy_attack volume 0.9 pitch 1 at (3.00, 0.00, 6.00)", Log.ToString());
        enemy.GetComponent<DamageableSimple>().ApplyDamage(1000f);
        Assert.Contains("[Audio] death volume 1 pitch 1 at (3.00, 0.00, 6.00)", Log.ToString());
    }
}
