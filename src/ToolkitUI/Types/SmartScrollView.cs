using UnityEngine;
using UnityEngine.UI;

namespace ToolkitUI.Types
{
    /// <summary>
    /// Scroll view that can bring one of its items to the middle of the view.
    /// </summary>
    public class SmartScrollView : ScrollRect
    {
        /// <summary>
        /// Moves the content so the item's center lies on the viewport's center, along the axes
        /// this view scrolls on.
        /// </summary>
        /// <param name="aItem">An item inside the content.</param>
        public void CenterOnItem(RectTransform aItem)
        {
            Vector3 itemCenter = content.InverseTransformPoint(aItem.TransformPoint(aItem.rect.center));
            Vector3 viewCenter = content.InverseTransformPoint(viewport.TransformPoint(viewport.rect.center));
            Vector3 offset = viewCenter - itemCenter;

            StopMovement();
            content.anchoredPosition += new Vector2(horizontal ? offset.x : 0f, vertical ? offset.y : 0f);
        }
    }
}
