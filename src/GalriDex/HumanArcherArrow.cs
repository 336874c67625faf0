/*
 * Flies an arrow along its forward axis at 30 units per second and destroys it 2 seconds after
 * enabling, about 60 units of travel.
 */
using UnityEngine;

namespace GalriDex
{
    public class HumanArcherArrow : MonoBehaviour
    {
        float arrowSpeed = 30f;
        float arrowLifetime = 2f;

        void OnEnable()
        {
            Destroy(gameObject, arrowLifetime);
        }

        private void Update()
        {
            transform.Translate(transform.forward * arrowSpeed * Time.deltaTime, Space.World);
        }
    }

}
