/*
 * Receives Unity animation events named OnAnimationEvent on this object and forwards them to the
 * assigned behaviour if it implements IAnimationEventCallback.
 */
using UnityEngine;

namespace GarraRel.Utility.Unity.Animation
{
	public class AnimationEventCallback : MonoBehaviour
	{
		[SerializeField]
		private MonoBehaviour m_CallbackObject;
		
		private void OnAnimationEvent( AnimationEvent aAnimationEvent )
		{
			IAnimationEventCallback callback = m_CallbackObject as IAnimationEventCallback;
			if( callback != null ) {
				callback.OnAnimationEvent( aAnimationEvent );
			}
		}
	}
}
