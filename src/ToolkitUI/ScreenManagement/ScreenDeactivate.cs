/*
 * Counterpart of ScreenActivate: when its animator state exits, it calls Deactivate on the
 * animated object's BaseScreen, and does nothing if there is none.
 */
using GarraRel.Utility.Interfaces;
using UnityEngine;

namespace ToolkitUI.ScreenManagement
{
    public class ScreenDeactivate : StateMachineBehaviour
    {
        private const string TAG = "ScreenDeactivate";
        
        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            var screen = animator.gameObject.GetComponent<BaseScreen>() as IActivatable;
            if (screen == null)
                return;

            screen.Deactivate();
        }
    }
}
