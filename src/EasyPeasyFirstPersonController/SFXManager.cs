/*
 * Plays sound effects in response to static events: footsteps and attack starts from the
 * first-person controller, deaths from any damageable object, and enemy attack animation hits.
 * Player sounds go through one non-spatial AudioSource on the controller's object, which Awake
 * finds or adds. Death and enemy-attack sounds play at the source object's world position.
 * Handlers subscribe in Awake and unsubscribe in OnDestroy, so the static events don't keep
 * calling a destroyed manager.
 */
using UnityEngine;

namespace EasyPeasyFirstPersonController
{
    public class SFXManager : MonoBehaviour
    {
        [Header("Footsteps")]
        public AudioClip[] footstepClips;
        public float footstepVolume = 0.7f;
        public float footstepPitchVariance = 0.08f;

        [Header("Actions")]
        public AudioClip attackClip;
        public float attackVolume = 0.9f;

        [Header("Enemy")]
        public AudioClip deathClip;
        public float deathVolume = 1f;

        [Tooltip("Default enemy attack clip played at the enemy's position when their attack animation hits")]
        public AudioClip enemyAttackClip;
        public float enemyAttackVolume = 0.9f;

        private AudioSource playerAudioSource;

        void Awake()
        {
            // If no FirstPersonController exists at Awake, playerAudioSource stays null and the
            // footstep and attack handlers return without playing.
            var fpc = Object.FindObjectOfType<FirstPersonController>();
            if (fpc != null)
            {
                playerAudioSource = fpc.gameObject.GetComponent<AudioSource>();
                if (playerAudioSource == null)
                {
                    playerAudioSource = fpc.gameObject.AddComponent<AudioSource>();
                    playerAudioSource.playOnAwake = false;
                    // A spatialBlend of 0 makes the added source fully 2D, so player sounds don't
                    // pan or fade with the listener's position.
                    playerAudioSource.spatialBlend = 0f;
                }
            }

            // subscribe to events
            try { FirstPersonController.OnFootstep += OnFootstep; } catch { }
            try { FirstPersonController.OnAttackStarted += OnAttack; } catch { }
            try { DamageableSimple.OnAnyDied += OnAnyDied; } catch { }
            // subscribe to enemy melee/attack animation event
            try { Enemy.OnAttackAnimation += OnEnemyAttack; } catch { }
        }

        void OnDestroy()
        {
            try { FirstPersonController.OnFootstep -= OnFootstep; } catch { }
            try { FirstPersonController.OnAttackStarted -= OnAttack; } catch { }
            try { DamageableSimple.OnAnyDied -= OnAnyDied; } catch { }
            try { Enemy.OnAttackAnimation -= OnEnemyAttack; } catch { }
        }

        private void OnFootstep()
        {
            if (playerAudioSource == null) return;
            if (footstepClips == null || footstepClips.Length == 0) return;
            var clip = footstepClips[Random.Range(0, footstepClips.Length)];
            if (clip == null) return;
            // Pitch is randomized on every step, so a variance of 0.08 gives 0.92 to 1.08. The
            // value stays on the shared source, which is why OnAttack resets it to 1.
            playerAudioSource.pitch = 1f + Random.Range(-footstepPitchVariance, footstepPitchVariance);
            playerAudioSource.PlayOneShot(clip, footstepVolume);
        }

        private void OnAttack()
        {
            if (playerAudioSource == null) return;
            if (attackClip == null) return;
            playerAudioSource.pitch = 1f;
            playerAudioSource.PlayOneShot(attackClip, attackVolume);
        }

        private void OnAnyDied(DamageableSimple ds)
        {
            if (deathClip == null) return;
            if (ds == null) return;
            // PlayClipAtPoint creates a temporary source at that position, so the sound keeps
            // playing even if the dying object is removed right after.
            AudioSource.PlayClipAtPoint(deathClip, ds.transform.position, deathVolume);
        }

        private void OnEnemyAttack(Enemy e)
        {
            if (enemyAttackClip == null) return;
            if (e == null) return;
            AudioSource.PlayClipAtPoint(enemyAttackClip, e.transform.position, enemyAttackVolume);
        }
    }
}
