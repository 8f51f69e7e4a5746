/*
 * Plays a screen's in or out animation by setting an Animator trigger, then calls a virtual hook
 * that subclasses can override.
 */
using UnityEngine;

namespace ToolkitUI.ScreenManagement
{
	public class AnimatedScreenTransition : MonoBehaviour
	{
		public Animator m_Animator;
	    public string m_InTriggerName = "in";
	    public string m_OutTriggerName = "out";
	    
        protected virtual void OnTransitionIn()
		{
		    
		}

	    protected virtual void OnTransitionOut()
	    {
	        
	    }

		public void PlayScreenAnimationIn()
		{
		    // With no controller assigned nothing happens, the hook included;
		    // BaseScreen.CanUseTransition checks the same condition.
		    if (m_Animator.runtimeAnimatorController != null)
		    {		
		        m_Animator.SetTrigger(m_InTriggerName);
		        OnTransitionIn();
		    }
		}

		public void PlayScreenAnimationOut()
		{
		    if (m_Animator.runtimeAnimatorController != null)
		    {		
		        m_Animator.SetTrigger(m_OutTriggerName);
		        OnTransitionOut();
		    }
		}
	}
}
