/*
 * Makes a spine bone follow this proxy's rotation while keeping the offset they had at Awake.
 * LateUpdate runs after animation, so its write overrides the animated spine pose.
 */
using UnityEngine;

namespace GalriDex
{
    public class SpineProxy : MonoBehaviour
    {
        [SerializeField] private Transform originalSpine;

        private Quaternion rotationOffset = Quaternion.identity;

        void Awake()
        {
            if (originalSpine != null)
            {
                rotationOffset = Quaternion.Inverse(transform.rotation) * originalSpine.rotation;
            }
        }

        void LateUpdate()
        {
            if (originalSpine == null)
                return;

            originalSpine.rotation = transform.rotation * rotationOffset;
        }
    }
}
