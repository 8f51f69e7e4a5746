// Stands in for Unity's UI layout and scrolling components (UnityEngine.UI.LayoutGroup,
// GridLayoutGroup, ScrollRect): settings only, no layout is computed and nothing scrolls by itself.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour { }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }
    }

    public class ScrollRect : UIBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }

        /// <summary>The visible area; without one, the scroll view's own rectangle.</summary>
        public RectTransform viewport { get { return m_Viewport != null ? m_Viewport : (RectTransform)transform; } set { m_Viewport = value; } }

        /// <summary>Stops inertial scrolling; content only moves when code moves it here.</summary>
        public virtual void StopMovement() { }
    }
}
