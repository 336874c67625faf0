/*
 * On state entry, tells the archer controller to unsheathe or sheathe the bow after delay,
 * depending on action. The controller is looked up once from the animator's object and then
 * cached.
 */
using UnityEngine;

namespace GalriDex
{
    public class HumanArcherUnsheatheBowSMB : StateMachineBehaviour
    {
        public UnsheatheAction action;

        public float delay;

        HumanArcherController hAC;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            if(!hAC)
                hAC = animator.GetComponent<HumanArcherController>();

            if (action == UnsheatheAction.Unsheathe)
                hAC.UnsheatheBow(delay);
            else
                hAC.SheatheBow(delay);
        }
    }
}
