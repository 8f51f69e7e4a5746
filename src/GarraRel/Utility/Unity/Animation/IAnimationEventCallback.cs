using UnityEngine;

namespace GarraRel.Utility.Unity.Animation
{
	/// <summary>
	/// Receives the animation events forwarded by an AnimationEventCallback.
	/// </summary>
	public interface IAnimationEventCallback
	{
		void OnAnimationEvent( AnimationEvent aAnimationEvent );
	}
}
