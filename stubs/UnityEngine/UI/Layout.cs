// Stands in for Unity's UI layout and scrolling components (UnityEngine.UI.LayoutGroup,
// GridLayoutGroup, ScrollRect): a grid layout places its active children in cells, row by row from
// the upper left, at the start of each frame (Unity builds layout before drawing); nothing scrolls
// by itself.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class LayoutGroup : UIBehaviour
    {
        static readonly List<LayoutGroup> sAll = new List<LayoutGroup>();

        protected LayoutGroup() { sAll.Add(this); }

        /// <summary>Places the children of every enabled group on an active object.</summary>
        internal static void LayoutAll()
        {
            sAll.RemoveAll(g => g.mDestroyed);
            foreach (LayoutGroup group in sAll.ToArray())
                if (group.isActiveAndEnabled)
                    group.SetLayout();
        }

        internal virtual void SetLayout() { }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField] protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] protected int m_ConstraintCount = 2;

        public Vector2 cellSize { get { return m_CellSize; } set { m_CellSize = value; } }
        public int constraintCount { get { return m_ConstraintCount; } set { m_ConstraintCount = Mathf.Max(1, value); } }

        /// <summary>
        /// constraintCount columns (a fixed column count), no padding or spacing: each active child
        /// takes the cell's size and sits at its centre.
        /// </summary>
        internal override void SetLayout()
        {
            Rect area = ((RectTransform)transform).rect;
            int index = 0;
            foreach (Transform child in transform)
            {
                if (!child.gameObject.activeSelf)
                    continue;
                int row = index / m_ConstraintCount;
                int column = index % m_ConstraintCount;
                RectTransform cell = (RectTransform)child;
                cell.sizeDelta = m_CellSize;
                cell.localPosition = new Vector3(area.x + (column + cell.pivot.x) * m_CellSize.x, area.y + area.height - (row + 1f - cell.pivot.y) * m_CellSize.y, cell.localPosition.z);
                index++;
            }
        }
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
