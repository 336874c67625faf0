using System.Collections;
using UnityEngine;

namespace GalriDex
{
    /// <summary>
    /// Shows and hides the archer's props in time with the animation; the state machine behaviours
    /// call it with the delay of their clip.
    /// </summary>
    public class HumanArcherController : MonoBehaviour
    {
        public GameObject arrowInHand;
        public GameObject bowInHand;
        public GameObject bowOnBack;

        public void GetArrow(float delay)
        {
            StartCoroutine(SwapAfter(delay, arrowInHand, null));
        }

        public void UnsheatheBow(float delay)
        {
            StartCoroutine(SwapAfter(delay, bowInHand, bowOnBack));
        }

        public void SheatheBow(float delay)
        {
            StartCoroutine(SwapAfter(delay, bowOnBack, bowInHand));
        }

        IEnumerator SwapAfter(float delay, GameObject show, GameObject hide)
        {
            yield return new WaitForSeconds(delay);
            // Props left unset are skipped.
            if (show) show.SetActive(true);
            if (hide) hide.SetActive(false);
        }
    }
}
