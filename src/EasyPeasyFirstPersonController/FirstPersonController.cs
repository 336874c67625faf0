using System;
using UnityEngine;

namespace EasyPeasyFirstPersonController
{
    /// <summary>
    /// The player: W A S D move relative to where it faces, the mouse looks (yaw on the body, pitch
    /// on the camera), Space jumps from the ground and a left click attacks what is straight ahead.
    /// </summary>
    [DisallowMultipleComponent]
    [RequireComponent(typeof(Rigidbody))]
    public class FirstPersonController : MonoBehaviour
    {
        [Header("Movement")]
        public float walkSpeed = 5f;
        public float jumpSpeed = 5f;
        public float groundCheckDistance = 0.2f;
        public LayerMask groundLayer = ~0;

        [Header("Look")]
        public Transform cameraTransform;
        public float mouseSensitivity = 2f;
        public float maxLookAngle = 80f;

        [Header("Attack")]
        public float attackDamage = 25f;
        public float attackRange = 2.5f;
        [Tooltip("Seconds between attacks; longer than the hand swing of HandUI")]
        public float attackCooldown = 0.5f;

        [Header("Footsteps")]
        public float footstepInterval = 0.45f;

        public static event Action OnFootstep;
        public static event Action OnAttackStarted;
        public static event Action<DamageableSimple> OnEnemyHit;

        private Rigidbody rb;
        private float pitch;
        private float footstepTimer;
        private float lastAttackTime = -999f;

        private void Awake()
        {
            rb = GetComponent<Rigidbody>();
            rb.freezeRotation = true;
            if (cameraTransform == null)
            {
                var cam = GetComponentInChildren<Camera>();
                if (cam != null) cameraTransform = cam.transform;
            }
        }

        private void Start()
        {
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        private void Update()
        {
            // Look: yaw turns the body, pitch tilts only the camera.
            transform.Rotate(Vector3.up * Input.GetAxis("Mouse X") * mouseSensitivity);
            pitch = Mathf.Clamp(pitch - Input.GetAxis("Mouse Y") * mouseSensitivity, -maxLookAngle, maxLookAngle);
            if (cameraTransform != null) cameraTransform.localRotation = Quaternion.Euler(pitch, 0f, 0f);

            // The ray starts inside the player's own collider, which a raycast does not hit.
            bool isGrounded = Physics.Raycast(transform.position + Vector3.up * 0.1f, Vector3.down, groundCheckDistance + 0.1f, groundLayer);

            Vector3 move = transform.right * Input.GetAxis("Horizontal") + transform.forward * Input.GetAxis("Vertical");
            if (move.sqrMagnitude > 1f) move = move.normalized;
            move *= walkSpeed;
            float vy = rb.linearVelocity.y;
            if (isGrounded && Input.GetKeyDown(KeyCode.Space)) vy = jumpSpeed;
            rb.linearVelocity = new Vector3(move.x, vy, move.z);

            // The first step sounds as soon as walking starts, then one every footstepInterval.
            if (isGrounded && move.sqrMagnitude > 0.01f)
            {
                footstepTimer -= Time.deltaTime;
                if (footstepTimer <= 0f)
                {
                    footstepTimer = footstepInterval;
                    OnFootstep?.Invoke();
                }
            }
            else
            {
                footstepTimer = 0f;
            }

            if (Input.GetMouseButtonDown(0) && Time.time >= lastAttackTime + attackCooldown)
            {
                Attack();
            }
        }

        private void Attack()
        {
            lastAttackTime = Time.time;
            OnAttackStarted?.Invoke();

            Transform eye = cameraTransform != null ? cameraTransform : transform;
            if (!Physics.Raycast(eye.position, eye.forward, out RaycastHit hit, attackRange, ~0, QueryTriggerInteraction.Ignore)) return;
            var target = hit.collider.GetComponentInParent<DamageableSimple>();
            if (target == null || target.gameObject == gameObject) return;
            target.ApplyDamage(attackDamage);
            OnEnemyHit?.Invoke(target);
        }

        /// <summary>The part of the cooldown passed since the last attack: 0 just after, 1 when ready.</summary>
        public float GetAttackCooldownProgress()
        {
            if (attackCooldown <= 0f) return 1f;
            return Mathf.Clamp01((Time.time - lastAttackTime) / attackCooldown);
        }
    }
}
