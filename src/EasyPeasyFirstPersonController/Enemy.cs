using System;
using System.Collections;
using UnityEngine;

namespace EasyPeasyFirstPersonController
{
    // Enemy AI using Rigidbody for movement. Simple chase + attack behavior.
    // Includes public settings exposed to Inspector. Optional Animator triggers.
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Rigidbody))]
    public class Enemy : MonoBehaviour
    {
        [Header("Targeting")]
        public float chaseRange = 15f;
        public float attackRange = 2f;

        [Header("Ground Check")]
        public float groundCheckDistance = 0.2f;
        public LayerMask groundLayer = ~0;

        [Header("Movement")]
        public float moveSpeed = 3f;
        public float rotateSpeed = 10f;

        [Header("Attack")]
        public float attackDamage = 20f;
        public float attackCooldown = 1f;
        [Tooltip("What layers can be hit by attacks. Set this in inspector to exclude the enemy layer to prevent friendly fire.")]
        public LayerMask hitMask = ~0;

        [Header("Reward")]
        [Tooltip("Points awarded to the player when this enemy dies.")]
        public int pointsOnDeath = 100;

        [Header("Enemy Type")]
        public bool isRanged = false;

        [Header("Ranged Attack")]
        public GameObject arrowPrefab;
        public Transform firePoint;

        public bool randomizeAttack = true;

        [Header("Attack Clips")]
        public AnimationClip[] attackClips; // Assign different attack animations to rotate
        private Transform target;
        private Rigidbody rb;
        private bool isGrounded;
        private Animator animator;
        private AnimatorOverrideController overrideController;
        private AnimationClip baseAttackClip;
        private float lastAttackTime = -999f;
        private int attackCycleIndex = 0;
        [Header("Timing")]
        [Tooltip("Delay in seconds from when the attack animation is triggered to when melee damage is applied")]
        public float meleeAttackDelay = 1.2f;
        // Delayed hits still pending; more than one when attackCooldown is shorter than meleeAttackDelay.
        private int meleeAttacksScheduled = 0;

        // Optional global event when an enemy triggers its attack animation/action
        public static System.Action<Enemy> OnAttackAnimation;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            // Ensure rigidbody is suitable for game logic controlled movement
            rb.freezeRotation = true; // we control rotation manually
            rb.useGravity = true;
            rb.constraints = RigidbodyConstraints.FreezeRotation;
            // Continuous dynamic detection costs more but keeps the body from passing through thin
            // colliders at high velocity.
            rb.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic; // prevent tunneling through thin/fast collisions
            rb.interpolation = RigidbodyInterpolation.Interpolate; // smooth motion to avoid jumps

            // Prefer Animator on this object, but fall back to child Animators (common for
            // imported FBX rigs where the Animator lives on a child node)
            animator = GetComponent<Animator>();
            if (animator == null)
            {
                // Try to find an Animator in children
                animator = GetComponentInChildren<Animator>();
                if (animator == null)
                {
                    Debug.LogError("No Animator found on enemy or its children. Animations won't play.");
                }
                else
                {
                    Debug.Log("Found Animator in child object");
                }
            }

            // Ensure the Animator updates mode and culling by default so attacks trigger immediately
            if (animator != null)
            {
                animator.applyRootMotion = false;
                // Stepping the animator with physics keeps animation in time with the Rigidbody
                // movement done in Update.
                animator.updateMode = AnimatorUpdateMode.AnimatePhysics;
                // AlwaysAnimate keeps the state machine running off-screen, so triggers and timed
                // attacks still fire when the enemy is not visible.
                animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }

            // Set up animator override controller
            if (animator != null && animator.runtimeAnimatorController != null)
            {
                // Wrapping the controller in an override lets ChooseNextAttackClip swap the attack
                // clip per instance without editing the shared controller asset.
                overrideController = new AnimatorOverrideController(animator.runtimeAnimatorController);
                animator.runtimeAnimatorController = overrideController;
                
                // Find base attack clip by iterating override controller's clips
                foreach (var clip in overrideController.animationClips)
                {
                    // Only the first clip whose name contains "attack" (any case) counts as the
                    // base, so clip order in the controller decides which one is swapped.
                    if (clip != null && clip.name.ToLower().Contains("attack"))
                    {
                        baseAttackClip = clip;
                        break;
                    }
                }

                // If user didn't assign an array, but we can enumerate overrides from the animator controller,
                // try to auto-populate attackClips so script uses them.
                if (attackClips == null || attackClips.Length == 0)
                {
                    if (overrideController.animationClips != null)
                    {
                        var foundClips = new System.Collections.Generic.List<AnimationClip>();
                        foreach (var clip in overrideController.animationClips)
                        {
                            // The base clip is left out, so a controller with just one attack clip
                            // yields an empty array and no rotation takes place.
                            if (clip != null && clip.name.ToLower().Contains("attack") && clip != baseAttackClip)
                                foundClips.Add(clip);
                        }
                        attackClips = foundClips.ToArray();
                    }
                }
            }

            // Try to find target: prefer FirstPersonController, then check for a tagged Player object.
            var fpc = FindObjectOfType<FirstPersonController>();
            if (fpc != null)
            {
                target = fpc.transform;
            }
            else
            {
                // If no FirstPersonController found, look for a GameObject with the common "Player" tag
                var taggedPlayer = GameObject.FindWithTag("Player");
                if (taggedPlayer != null)
                    target = taggedPlayer.transform;
            }

            // Set default ranged values if this is a ranged enemy
            if (isRanged)
            {
                // These will override inspector values if they exist
                chaseRange = 20f; // Increased chase range
                attackRange = 15f; // Larger attack range
                attackCooldown = 2f; // Slower fire rate
                moveSpeed = 2f;
            }
        }

        private void Update()
        {
            if (target == null) return;

            // Check ground
            isGrounded = Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, groundCheckDistance + 0.1f, groundLayer);

            // Full 3D distance, so a height difference counts toward chase and attack ranges while
            // facing and movement use only the flattened vector.
            float distance = Vector3.Distance(transform.position, target.position);

            // Rotate towards target when within chase range
            Vector3 toTarget = target.position - transform.position;
            toTarget.y = 0f;

            // Update chase animation state
            if (animator != null)
            {
                animator.SetBool("IsChasing", distance <= chaseRange && distance > attackRange);
            }
            
            // Always face the target when in range
            if (distance <= chaseRange && toTarget.sqrMagnitude > 0.001f)
            {
                Vector3 dirNorm = toTarget.normalized;
                float targetYaw = Mathf.Atan2(dirNorm.x, dirNorm.z) * Mathf.Rad2Deg;
                Quaternion targetRot = Quaternion.Euler(0f, targetYaw, 0f);
                
                // Rotate faster when in attack range
                float rotSpeed = distance <= attackRange * 1.5f ? rotateSpeed * 2f : rotateSpeed;
                // The step is in degrees; at rotateSpeed 10 and 60 fps this allows 10 degrees per
                // frame, 20 within 1.5 times attack range.
                transform.rotation = Quaternion.RotateTowards(transform.rotation, targetRot, rotSpeed * Time.deltaTime * 60f);
                
                // Move towards player if outside attack range
                if (distance > attackRange)
                {
                    // Steering only on the ground leaves falling bodies under gravity alone, so
                    // enemies cannot push themselves through the air.
                    if (rb != null && isGrounded)
                    {
                        Vector3 desired = toTarget.normalized * moveSpeed;
                        Vector3 vel = rb.linearVelocity;
                        desired.y = vel.y; // keep gravity
                        // With factor deltaTime*10, at 60 fps each frame closes about a sixth of
                        // the gap to the desired velocity.
                        rb.linearVelocity = Vector3.Lerp(vel, desired, Time.deltaTime * 10f);
                    }
                }
                else
                {
                    // stop horizontal movement when within attack range
                    if (rb != null)
                    {
                        Vector3 v = rb.linearVelocity;
                        v.x = Mathf.Lerp(v.x, 0f, Time.deltaTime * 10f);
                        v.z = Mathf.Lerp(v.z, 0f, Time.deltaTime * 10f);
                        rb.linearVelocity = v;
                    }
                }
            }

            // Attack
            if (distance <= attackRange && Time.time >= lastAttackTime + attackCooldown)
            {
                if (isRanged)
                {
                    if (animator != null)
                    {
                        // If no controller, just shoot (editor test mode)
                        if (animator.runtimeAnimatorController == null)
                        {
                            FireArrow();
                        }
                        else
                        {
                            // In this branch no arrow is fired here; FireArrow has to be called
                            // from the Shoot animation's event.
                            animator.SetTrigger("Shoot");
                            // Note: Arrow firing should be triggered by animation event
                        }
                    }
                    else
                    {
                        FireArrow();
                    }
                }
                else
                {
                    if (animator != null)
                    {
                        ChooseNextAttackClip();
                        animator.SetTrigger("Attack");
                        // An earlier delayed hit still pending is left to land, so with a cooldown
                        // shorter than meleeAttackDelay every attack still deals its damage.
                        StartCoroutine(DelayedMeleeAttack());
                    }
                    else
                    {
                        DoMeleeAttack();
                    }
                }

                // The cooldown starts when the attack is triggered, not when its damage lands
                // after meleeAttackDelay.
                lastAttackTime = Time.time;
            }
        }

        private void DoMeleeAttack()
        {
            if (target == null) return;

            var ds = target.GetComponent<DamageableSimple>();
            // If not found on target, also check for a DamageableSimple on the target's parent (player root may own it)
            if (ds == null && target.parent != null)
            {
                ds = target.GetComponentInParent<DamageableSimple>();
            }

            if (ds != null)
            {
                ds.ApplyDamage(attackDamage);
                return;
            }

            // Reached only when the target has no DamageableSimple; the sphere sits half a unit
            // ahead and one unit up, and only the first damageable hit is struck.
            Collider[] hits = Physics.OverlapSphere(transform.position + transform.forward * 0.5f + Vector3.up * 1f, attackRange, hitMask);
            for (int i = 0; i < hits.Length; i++)
            {
                // skip self and children
                if (hits[i].transform == transform) continue;
                if (hits[i].transform.IsChildOf(transform)) continue;
                // skip other enemies (don't damage other enemies)
                if (hits[i].GetComponent<Enemy>() != null) continue;
                var d = hits[i].GetComponent<DamageableSimple>();
                if (d != null)
                {
                    d.ApplyDamage(attackDamage);
                    return;
                }
            }
        }

        // Animation Event method to trigger melee attack
        // Add this method name as animation event in the "Attack" clip of the override controller
        public void AnimationEvent_DoMeleeAttack()
        {
            // If the Animator already triggered a scheduled attack, skip this event
            if (meleeAttacksScheduled > 0) return;

            // Runs only when no delayed attack is pending, so a clip with this event and the timed
            // coroutine never both deal damage.
            DoMeleeAttack();
            try { OnAttackAnimation?.Invoke(this); } catch { }
        }

        private IEnumerator DelayedMeleeAttack()
        {
            meleeAttacksScheduled++;
            float remaining = meleeAttackDelay;
            while (remaining > 0f)
            {
                // Scaled deltaTime, so the countdown stops while timeScale is 0 and resumes where
                // it left off.
                remaining -= Time.deltaTime;
                yield return null;
            }
            DoMeleeAttack();
            try { OnAttackAnimation?.Invoke(this); } catch { }
            meleeAttacksScheduled--;
        }

        public void FireArrow()
        {
            // Fires nothing for melee enemies or without a prefab, even when an animation event
            // calls this.
            if (!isRanged || arrowPrefab == null) return;

            // Spawn arrow from fire point or slightly in front of enemy
            Vector3 spawnPos = firePoint != null ? firePoint.position : 
                transform.position + transform.forward * 1f + Vector3.up * 1.5f;
            
            if (target == null) return;
            
            // Calculate direction to hit target slightly above center
            Vector3 targetPos = target.position + Vector3.up;
            Vector3 dir = (targetPos - spawnPos);
            float dist = dir.magnitude;
            
            // Adjust arc based on distance
            dir.y += dist * 0.1f; // Slight upward arc
            dir = dir.normalized;

            GameObject proj = Instantiate(arrowPrefab, spawnPos, Quaternion.LookRotation(dir));
            var arrowComp = proj.GetComponent<ArrowProjectile>();
            if (arrowComp != null)
            {
                arrowComp.damage = attackDamage;
                // pass direction and Enemy gameobject so arrow ignores self
                arrowComp.Launch(dir, gameObject);
            }
            try { OnAttackAnimation?.Invoke(this); } catch { }
        }

        private void ChooseNextAttackClip()
        {
            if (overrideController == null || baseAttackClip == null) return;
            if (attackClips == null || attackClips.Length == 0) return;

            int index = 0;
            if (randomizeAttack)
            {
                // The integer Range excludes the upper bound, so the index is always valid; the
                // same clip may come up twice in a row.
                index = UnityEngine.Random.Range(0, attackClips.Length);
            }
            else
            {
                index = attackCycleIndex % attackClips.Length;
                attackCycleIndex++;
            }

            AnimationClip newClip = attackClips[index];
            if (newClip == null) return;

            try
            {
                // The key is always the base clip, so each swap replaces the previous override
                // instead of adding to it.
                overrideController[baseAttackClip] = newClip;
            }
            catch (Exception e)
            {
                Debug.LogWarning($"Failed to override attack clip: {e.Message}");
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.color = Color.yellow;
            Gizmos.DrawWireSphere(transform.position, chaseRange);
            Gizmos.color = Color.red;
            Gizmos.DrawWireSphere(transform.position, attackRange);

            // ground ray
            Gizmos.color = isGrounded ? Color.green : Color.red;
            Gizmos.DrawLine(transform.position + Vector3.up * 0.1f, transform.position + Vector3.up * 0.1f + Vector3.down * (groundCheckDistance + 0.1f));
        }
    }
}
