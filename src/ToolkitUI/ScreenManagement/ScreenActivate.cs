/*
 * Animator state behaviour that calls Activate on the animated object's BaseScreen when the state
 * it is attached to exits; objects without a BaseScreen are ignored.
 */
using GarraRel.Utility.Interfaces;
using UnityEngine;

namespace ToolkitUI.ScreenManagement
{
	public class ScreenActivate : StateMachineBehaviour
	{
		private const string TAG = "ScreenActivate";

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var screen = animator.gameObject.GetComponent<BaseScreen>() as IActivatable;
            if (screen == null)
                return;
            
            screen.Activate();
        }
	}
}
