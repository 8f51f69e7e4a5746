// Stands in for Unity's 2D physics (UnityEngine.Physics2D, Collider2D, BoxCollider2D,
// CapsuleCollider2D, Rigidbody2D, ContactFilter2D): colliders carry their shapes and bounds; no
// overlap is computed yet, so queries find nothing.
using System;

namespace UnityEngine
{
    /// <summary>No filter settings are used by the files: the default filter takes every collider.</summary>
    public struct ContactFilter2D { }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        /// <summary>The shape's local size; a bare collider has none.</summary>
        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

        /// <summary>The world box around the shape (rotation ignored).</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 size = LocalSize;
                return new Bounds(transform.TransformPoint(m_Offset), new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }

        /// <summary>Fills results with the colliders overlapping this one; returns how many.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results) { return 0; }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Vector2 LocalSize { get { return m_Size; } }
    }

    public sealed class CapsuleCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Vector2 LocalSize { get { return m_Size; } }
    }

    public sealed class Rigidbody2D : Component { }

    public static class Physics2D
    {
        public static bool IsTouching(Collider2D collider1, Collider2D collider2) { return false; }

        public static Collider2D OverlapPoint(Vector2 point) { return null; }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
    }
}
