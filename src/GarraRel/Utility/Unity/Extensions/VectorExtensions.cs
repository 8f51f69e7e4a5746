/*
 * Per-axis comparison and clamping for Vector3, each axis tested on its own against the matching
 * component of the tolerance or bounds.
 */
using UnityEngine;

namespace GarraRel.Utility.Unity.Extensions
{
	public static class VectorExtensions
	{
		/// <summary>
		/// Each axis may differ by up to the tolerance, inclusive, so (0,0,0) and (0.01,0.01,0.01)
		/// count as equal although their distance is about 0.017.
		/// </summary>
		public static bool NearEquals( this Vector3 aVectorA, Vector3 aVectorB, float aTolerance = 0.01f )
		{
			if( Mathf.Abs( aVectorA.x - aVectorB.x ) > aTolerance ) {
				return false;
			}
			if( Mathf.Abs( aVectorA.y - aVectorB.y ) > aTolerance ) {
				return false;
			}
			if( Mathf.Abs( aVectorA.z - aVectorB.z ) > aTolerance ) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Returns true when any axis lies below its minimum or above its maximum, checking min
		/// before max.
		/// </summary>
		public static bool Clamp(this Vector3 aVector, Vector3 aMin, Vector3 aMax)
		{
			bool bChanged = false;

			if (aVector.x < aMin.x)
			{
				aVector.x = aMin.x;
				bChanged = true;
			}
			else if (aVector.x > aMax.x)
			{
				aVector.x = aMax.x;
				bChanged = true;
			}

			if (aVector.y < aMin.y)
			{
				aVector.y = aMin.y;
				bChanged = true;
			}
			else if (aVector.y > aMax.y)
			{
				aVector.y = aMax.y;
				bChanged = true;
			}

			if (aVector.z < aMin.z)
			{
				aVector.z = aMin.z;
				bChanged = true;
			}
			else if (aVector.z > aMax.z)
			{
				aVector.z = aMax.z;
				bChanged = true;
			}

			return bChanged;
		}

		/// <summary>
		/// Clamps each axis by magnitude and keeps its sign: x = -3 with min 1 and max 2 gives -2.
		/// A zero component counts as negative, so with min 0.5 it becomes -0.5.
		/// </summary>
		public static bool AbsClamp(this Vector3 aVector, Vector3 aMin, Vector3 aMax, out Vector3 aResult)
		{
			bool bChanged = false;

			int signX = (aVector.x > 0f) ? 1 : -1;
			int signY = (aVector.y > 0f) ? 1 : -1;
			int signZ = (aVector.z > 0f) ? 1 : -1;

			float absX = signX > 0 ? aVector.x : aVector.x * -1f;
			float absY = signY > 0 ? aVector.y : aVector.y * -1f;
			float absZ = signZ > 0 ? aVector.z : aVector.z * -1f;

			if (absX < aMin.x)
			{
				aVector.x = aMin.x * signX;
				bChanged = true;
			}
			else if (absX > aMax.x)
			{
				aVector.x = aMax.x * signX;
				bChanged = true;
			}

			if (absY < aMin.y)
			{
				aVector.y = aMin.y * signY;
				bChanged = true;
			}
			else if (absY > aMax.y)
			{
				aVector.y = aMax.y * signY;
				bChanged = true;
			}

			if (absZ < aMin.z)
			{
				aVector.z = aMin.z * signZ;
				bChanged = true;
			}
			else if (absZ > aMax.z)
			{
				aVector.z = aMax.z * signZ;
				bChanged = true;
			}

			aResult = aVector;

			return bChanged;
		}
	}
}
