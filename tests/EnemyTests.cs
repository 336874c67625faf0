/*
 * Drives the enemy scripts through the engine and checks the results through positions, animator
 * flags, health and events. Each test builds a scene with the GameTest helpers (Arena for ground
 * and player, Spawn for enemy prefabs), advances time with Engine.Run or Engine.Frame, and then
 * asserts. Tests that subscribe to static events remove their handlers in a finally block, because
 * those events outlive the test and would otherwise keep counting in later tests.
 */
using System;
using System.Linq;
using EasyPeasyFirstPersonController;
using UnityEngine;
using UnityStub;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : GameTest
{
    /// <summary>
    /// Reads the player's health through its DamageableSimple; the player starts at 100 and each
    /// enemy hit here takes 20.
    /// </summary>
    static float Health(FirstPersonController player) => player.GetComponent<DamageableSimple>().currentHealth;

    [Fact]
    public void MeleeEnemyChasesAndHitsOncePerCooldownAfterItsDelay()
    {
        var player = Arena();
        var enemy = Spawn("Ghoul", false, new Vector3(0f, 0f, 6f)).GetComponent<Enemy>();
        // Turns off random choice so the attack clips come in a fixed order: Attack_Swipe first,
        // then Attack_Bite on the next swing.
        enemy.randomizeAttack = false;
        var animator = enemy.GetComponent<Animator>();
        // The override controller maps each base clip to the clip actually played, so indexing it
        // by the base Attack clip shows which attack is current.
        var clips = (AnimatorOverrideController)animator.runtimeAnimatorController;
        var baseClip = clips.animationClips.First(c => c.name == "Attack");
        int attacks = 0;
        Action<Enemy> onAttack = e => attacks++;
        Enemy.OnAttackAnimation += onAttack;
        try
        {
            // Starting 6 units ahead of the player, half a second of chasing brings the enemy to
            // between 4.5 and 5.8 on z, facing down -z toward the player.
            Engine.Run(0.5f);
            Assert.InRange(enemy.transform.position.z, 4.5f, 5.8f);
            Assert.Equal(-1f, enemy.transform.forward.z, 2);
            // Steps one frame at a time, at most 300, until the Attack flag is raised, then checks
            // the enemy stopped between 1.5 units and attackRange from the player.
            for (int i = 0; i < 300 && !animator.GetBool("Attack"); i++) Engine.Frame();
            Assert.InRange(Vector3.Distance(enemy.transform.position, player.transform.position), 1.5f, enemy.attackRange);
            Assert.Equal("Attack_Swipe", clips[baseClip].name);
            // Damage lands only once meleeAttackDelay has passed: 0.05 s before that, health is
            // still 100; 0.05 s after, it is 80 and one attack event has fired.
            Engine.Run(enemy.meleeAttackDelay - 0.05f);
            Assert.Equal(100f, Health(player));
            Engine.Run(0.1f);
            Assert.Equal(80f, Health(player));
            Assert.Equal(1, attacks);
            // One more cooldown gives exactly one more hit, taking health to 60, and switches to
            // the second clip.
            Engine.Run(enemy.attackCooldown);
            Assert.Equal(60f, Health(player));
            Assert.Equal("Attack_Bite", clips[baseClip].name);

            enemy.meleeAttackDelay = 1.2f; // the default, longer than the cooldown
            // With the delay longer than the cooldown, two seconds give a single hit, taking
            // health from 60 to 40.
            Engine.Run(2f);
            Assert.Equal(40f, Health(player));
            // With the player 10 units away, the enemy still chases; at z = -40, about 45 units
            // away, it stops.
            player.transform.position = enemy.transform.position + new Vector3(0f, 0f, -10f);
            Engine.Frame();
            Assert.True(animator.GetBool("IsChasing"));
            player.transform.position = new Vector3(0f, 0f, -40f);
            Engine.Frame();
            Assert.False(animator.GetBool("IsChasing"));
        }
        finally
        {
            Enemy.OnAttackAnimation -= onAttack;
        }
    }

    [Fact]
    public void EnemyOutOfReachWaitsAndOneWithoutAnimatorHitsAtOnce()
    {
        var player = Arena();
        // A bare prefab with only a collider and Enemy, and no Animator. Placed 1.5 units from the
        // player, it deals its 20 damage within one frame.
        var plain = Engine.MakePrefab("Plain");
        plain.AddComponent<BoxCollider>();
        plain.AddComponent<Enemy>();
        Object.Instantiate(plain, new Vector3(-1.5f, 0f, 0f), Quaternion.identity);
        Engine.Frame();
        Assert.Equal(80f, Health(player));
        // A ghoul 20 units out and another 30 units up with gravity off both stay where they are
        // on z for a full second.
        var far = Spawn("Ghoul", false, new Vector3(0f, 0f, 20f));
        var flying = Spawn("Ghoul", false, new Vector3(5f, 30f, 5f));
        flying.GetComponent<Rigidbody>().useGravity = false;
        Engine.Run(1f);
        Assert.Equal(20f, far.transform.position.z, 3);
        Assert.Equal(5f, flying.transform.position.z, 3);
    }

    [Fact]
    public void RangedEnemyShootsArrowsThatHurtThePlayer()
    {
        var player = Arena();
        // An archer 10 units ahead fires on its first frame; the arrow carries 20 damage and moves
        // toward -z at more than 20 units per second.
        Spawn("Archer", true, new Vector3(0f, 0f, 10f));
        Engine.Frame();
        var arrow = Object.FindObjectOfType<ArrowProjectile>();
        Assert.Equal(20f, arrow.damage);
        Assert.True(arrow.GetComponent<Rigidbody>().linearVelocity.z < -20f);
        // Within 0.6 s the arrow reaches the player, takes 20 health and is destroyed, so the
        // Unity null check on arrow gives false.
        Engine.Run(0.6f);
        Assert.Equal(80f, Health(player));
        Assert.False(arrow);
    }

    [Fact]
    public void ArrowFliesTurnsWithItsVelocityIgnoresItsOwnerAndHurtsWhatItHits()
    {
        Arena();
        var owner = new GameObject("Owner");
        owner.transform.position = new Vector3(0f, 0.5f, 6f);
        // The owner's 2-unit box encloses the launch point (0, 1, 6), so the arrow starts inside
        // it; surviving the first 0.08 s shows that the owner's collider is ignored.
        owner.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
        var target = new GameObject("Target").AddComponent<DamageableSimple>();
        var part = new GameObject("Shield");
        part.transform.SetParent(target.transform);
        part.transform.position = new Vector3(0f, 1f, 2f);
        part.AddComponent<BoxCollider>();
        var prefab = GameScenes.EnemyPrefab("Archer", true).GetComponent<Enemy>().arrowPrefab;
        var arrow = Object.Instantiate(prefab, new Vector3(0f, 1f, 6f), Quaternion.identity).GetComponent<ArrowProjectile>();
        arrow.Launch(-Vector3.forward, owner);
        // The launch speed is 25 units per second along the given direction.
        Assert.Equal(-25f, arrow.GetComponent<Rigidbody>().linearVelocity.z);
        Engine.Run(0.08f);
        Assert.True(arrow);
        // Gravity bends the path, and the arrow turns its nose down to follow it.
        Assert.True(arrow.transform.forward.y < -0.01f);
        // The shield is 4 units ahead, about 0.16 s at 25 units per second, so by 0.18 s the arrow
        // has hit it. The damage reaches the parent's DamageableSimple, taking it from 100 to 80.
        Engine.Run(0.1f);
        Assert.False(arrow);
        Assert.Equal(80f, target.currentHealth);

        // A second arrow, high above the ground with no owner and a 0.5 s lifeTime, hits nothing;
        // it is still there at 0.45 s and gone by 0.55 s.
        var stray = Object.Instantiate(prefab, new Vector3(0f, 20f, 0f), Quaternion.identity).GetComponent<ArrowProjectile>();
        stray.lifeTime = 0.5f;
        stray.Launch(Vector3.right);
        Engine.Run(0.45f);
        Assert.True(stray);
        Engine.Run(0.1f);
        Assert.False(stray);
    }

    [Fact]
    public void EnemyDeathScoresIsAnnouncedAndDestroysIt()
    {
        // Loads the full game scene so that the score text exists.
        Load("MainScene");
        var enemy = Spawn("Ghoul", false, new Vector3(20f, 0f, 20f)).GetComponent<DamageableSimple>();
        float damaged = 0f;
        DamageableSimple died = null;
        int deaths = 0;
        Action<DamageableSimple, float> onDamaged = (d, amount) => damaged += amount;
        Action<DamageableSimple> onDied = d => { died = d; deaths++; };
        DamageableSimple.OnAnyDamaged += onDamaged;
        DamageableSimple.OnAnyDied += onDied;
        try
        {
            // 40 and then 60 damage bring health to 0: the damaged event adds up to 100, and the
            // died event fires once, passing this enemy.
            enemy.ApplyDamage(40f);
            Assert.Equal(60f, enemy.currentHealth);
            Assert.Null(died);
            enemy.ApplyDamage(60f);
            Assert.Equal(100f, damaged);
            Assert.Same(enemy, died);
            // A hit on a dead enemy raises no second death, and the one kill is worth 100 points.
            enemy.ApplyDamage(10f);
            Assert.Equal(1, deaths);
            Assert.Equal("Score: 100", Find<UnityEngine.UI.Text>("ScoreText").text);
            // The enemy is destroyed on the next frame, not inside ApplyDamage.
            Engine.Frame();
            Assert.False(enemy);
        }
        finally
        {
            DamageableSimple.OnAnyDamaged -= onDamaged;
            DamageableSimple.OnAnyDied -= onDied;
        }
    }

    [Fact]
    public void WoundMarkerShowsBelowTheFractionShrinksAndFadesWithDistanceAndHidesBehind()
    {
        Arena();
        var dummy = new GameObject("Dummy").AddComponent<DamageableSimple>();
        // Looked up by name on every call, because the marker object exists only at some points of
        // the test.
        Func<UnityEngine.UI.Image> marker = () => GameObject.Find("CrossIndicator")?.GetComponent<UnityEngine.UI.Image>();
        // Moves the dummy along z, then runs 1.5 s before the checks.
        Action<float> place = z => { dummy.transform.position = new Vector3(0f, 0f, z); Engine.Run(1.5f); };
        Func<float> distance = () => Vector3.Distance(Camera.main.transform.position, dummy.transform.position);
        place(5f);
        // 49 damage leaves 51 health and no marker; the next point, leaving 50, makes the marker
        // appear.
        dummy.ApplyDamage(49f);
        Engine.Run(0.5f);
        Assert.Null(marker());
        dummy.ApplyDamage(1f);
        place(5f);
        Assert.True(marker().enabled);
        // With the dummy straight ahead, the marker is centred horizontally and placed above the
        // middle. It is scaled by 1 / sqrt(distance), so a distance of 4 would give 0.5.
        Assert.Equal(0f, marker().rectTransform.anchoredPosition.x, 2);
        Assert.True(marker().rectTransform.anchoredPosition.y > 0f);
        Assert.Equal(1f / MathF.Sqrt(distance()), marker().rectTransform.localScale.x, 2);
        Assert.Equal(1f, marker().color.a, 2);
        place(27f);
        Assert.Equal(1f / MathF.Sqrt(distance()), marker().rectTransform.localScale.x, 2);
        // Opacity is 1 up close and (30 - distance) / 6 further out, so a distance of 27 gives 0.5
        // and a distance of 30 gives 0.
        Assert.Equal((30f - distance()) / 6f, marker().color.a, 2);
        // At z = 31 the marker is removed; behind the camera at z = -5 it exists but is disabled.
        place(31f);
        Assert.Null(marker());
        place(-5f);
        Assert.False(marker().enabled);
    }
}
