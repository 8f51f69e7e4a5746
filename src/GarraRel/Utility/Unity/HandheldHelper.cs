/*
 * Vibrates the device only where SystemInfo reports vibration support.
 */
using UnityEngine;

namespace GarraRel.Utility.Unity
{
	public static class HandheldHelper
	{
		public static void Vibrate()
		{
			if( CanVibrate() ) {
				Handheld.Vibrate();
			}
		}

		public static bool CanVibrate()
		{
			return SystemInfo.supportsVibration;
		}
	}
}
