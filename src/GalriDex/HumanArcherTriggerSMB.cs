/*
 * Sets the animator trigger named triggerToAdd whenever its state is entered, so one state can
 * start the next transition.
 */
using UnityEngine;

namespace GalriDex
{
    public class HumanArcherTriggerSMB : StateMachineBehaviour
    {
        public string triggerToAdd;

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo,
            int layerIndex)
        {
            animator.SetTrigger(triggerToAdd);
        }
    }
}
