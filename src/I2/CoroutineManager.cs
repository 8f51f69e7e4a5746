/*
 * Gives code without its own MonoBehaviour a lazily created, hidden coroutine host, and defines an
 * inspector attribute with a display name, tooltip and horizontal spacing.
 */
using UnityEngine;
using System.Collections;

namespace I2
{
	public class CoroutineManager : MonoBehaviour
	{
		private static CoroutineManager mInstance;

		public static CoroutineManager pInstance
		{
			get
			{
				// Built on first use; HideAndDontSave keeps it out of the hierarchy and saved
				// scenes, and it survives scene loads only in play mode.
				if (mInstance == null)
				{
					GameObject obj = new GameObject ("_Coroutiner");
					obj.hideFlags |= HideFlags.HideAndDontSave;
					mInstance = obj.AddComponent<CoroutineManager>();
					if (Application.isPlaying)
						DontDestroyOnLoad (obj);
				}

				return mInstance;
			}
		}

		public static Coroutine Start ( IEnumerator coroutine )
		{
			return pInstance.StartCoroutine (coroutine);
		}
	}

	public class RenameAttribute : PropertyAttribute
	{
		public readonly string Name;
		public readonly string Tooltip;
		public readonly int	   HorizSpace;

		public RenameAttribute(int hspace, string name, string tooltip = null)
		{
			this.Name = name;
			this.Tooltip = tooltip;
			this.HorizSpace = hspace;
		}

		/// <summary>
		/// HorizSpace stays 0 with this overload.
		/// </summary>
		public RenameAttribute(string name, string tooltip = null)
		{
			this.Name = name;
			this.Tooltip = tooltip;
		}
	}
}
