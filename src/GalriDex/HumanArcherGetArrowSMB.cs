/*
 * Animator state behaviour that, on entering its state, tells the HumanArcherController on the
 * animator's object to get an arrow after getArrowDelay; the controller is cached on first use.
 */
using UnityEngine;

namespace GalriDex
{
    public class HumanArcherGetArrowSMB : StateMachineBehaviour
    {
        public float getArrowDelay;

        HumanArcherController hAC;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            if(!hAC)
                hAC = animator.GetComponent<HumanArcherController>();
            hAC.GetArrow(getArrowDelay);
        }
    }
}
