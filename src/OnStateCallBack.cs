/*
 * An animator state behaviour that sends each listed method name as a message to the animator's
 * object when a state is entered, updated or left. This lets state machines call component methods
 * by name.
 */
using UnityEngine;

public class OnStateCallBack : StateMachineBehaviour
{
    public string[] stateEnterEvent;
    public string[] stateUpdateEvent;
    public string[] stateExitEvent;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        for (int i = 0; i < stateEnterEvent.Length; i++)
        {
            // SendMessage requires a receiver by default, so a name with no matching method logs
            // an error.
            animator.SendMessage(stateEnterEvent[i]);
        }
    }

    public override void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        for (int i = 0; i < stateUpdateEvent.Length; i++)
        {
            animator.SendMessage(stateUpdateEvent[i]);
        }
    }

    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        for (int i = 0; i < stateExitEvent.Length; i++)
        {
            animator.SendMessage(stateExitEvent[i]);
        }
    }
}
