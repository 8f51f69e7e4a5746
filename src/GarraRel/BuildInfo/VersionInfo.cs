/*
 * Serializable holder of an app version string and a bundle version code, set through the
 * constructor and exposed read-only.
 */
using UnityEngine;

namespace GarraRel.BuildInfo
{
	[System.Serializable]
	public class VersionInfo
	{
		[SerializeField]
		private string m_AppVersion = null;

		[SerializeField]
		private int m_BundleVersionCode = 0;

		public VersionInfo(string aVersion, int aVersionCode)
		{
			m_AppVersion = aVersion;
			m_BundleVersionCode = aVersionCode;
		}

		public string Version
		{ get => m_AppVersion; }

		public int VersionCode
		{ get => m_BundleVersionCode; }
	}
}
