using System.Collections.Generic;
using UnityEngine;

namespace ToolkitUI.ScreenManagement
{
    /// <summary>
    /// One stacking layer of screens. Its screens are children of the layer object, in the order
    /// they were added: the last child is the top screen. A destroyed screen leaves the layer when
    /// its object is actually removed, at the end of the frame.
    /// </summary>
    public class ScreenLayer : MonoBehaviour
    {
        private EScreenLayers mLayerId;
        private ScreenLayerData mLayerData;

        public EScreenLayers LayerId => mLayerId;

        public ScreenLayerData LayerData => mLayerData;

        /// <summary>
        /// Layers are stacked in the order they are put under aRoot.
        /// </summary>
        public void Init(EScreenLayers aLayerId, GameObject aRoot, ScreenLayerData aLayerData)
        {
            mLayerId = aLayerId;
            mLayerData = aLayerData;

            transform.SetParent(aRoot.transform, false);
        }

        /// <summary>
        /// Puts the screen on top of this layer.
        /// </summary>
        public void AddScreen(Component aScreen)
        {
            aScreen.transform.SetParent(transform, false);
            aScreen.transform.SetAsLastSibling();
        }

        public bool HaveScreen()
        {
            return GetTopScreen() != null;
        }

        public BaseScreen GetTopScreen()
        {
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                BaseScreen screen = transform.GetChild(i).GetComponent<BaseScreen>();
                if (screen != null)
                {
                    return screen;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a copy, so screens can be hidden or destroyed while it is enumerated.
        /// </summary>
        public IEnumerable<BaseScreen> EnumerateScreensTopToBottom()
        {
            List<BaseScreen> screens = new List<BaseScreen>();
            for (int i = transform.childCount - 1; i >= 0; i--)
            {
                BaseScreen screen = transform.GetChild(i).GetComponent<BaseScreen>();
                if (screen != null)
                {
                    screens.Add(screen);
                }
            }

            return screens;
        }
    }
}
