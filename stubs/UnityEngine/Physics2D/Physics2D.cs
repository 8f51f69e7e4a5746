// Stands in for Unity's 2D physics (UnityEngine.Physics2D, Collider2D, BoxCollider2D,
// CapsuleCollider2D, Rigidbody2D, ContactFilter2D): colliders are boxes in world space (a capsule
// counts as its box); each frame, before Update, overlapping pairs raise OnTriggerEnter2D,
// OnTriggerStay2D and OnTriggerExit2D as Unity's physics step does. Nothing moves by itself; the
// queries answer from the same boxes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Of the filter settings only useTriggers is read: without it, trigger colliders are left out.</summary>
    [Serializable]
    public struct ContactFilter2D
    {
        public bool useTriggers;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
    }

    public class Collider2D : Behaviour
    {
        /// <summary>Every collider made, for the physics step; destroyed ones are dropped there.</summary>
        internal static readonly List<Collider2D> sAll = new List<Collider2D>();

        [SerializeField] bool m_IsTrigger;
        [SerializeField] Vector2 m_Offset;

        public Collider2D() { sAll.Add(this); }

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        /// <summary>The Rigidbody2D on this object or the nearest ancestor, as Unity attaches it.</summary>
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

        /// <summary>The shape's local size; a bare collider has none.</summary>
        internal virtual Vector2 LocalSize { get { return Vector2.zero; } }

        /// <summary>The world box around the shape, turned and scaled with its object.</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 half = LocalSize * 0.5f;
                Vector3 min = new Vector3(float.MaxValue, float.MaxValue, 0f);
                Vector3 max = new Vector3(float.MinValue, float.MinValue, 0f);
                for (int i = 0; i < 4; i++)
                {
                    Vector3 corner = transform.TransformPoint(new Vector3(m_Offset.x + (i % 2 == 0 ? -half.x : half.x), m_Offset.y + (i < 2 ? -half.y : half.y), 0f));
                    min = new Vector3(Math.Min(min.x, corner.x), Math.Min(min.y, corner.y), 0f);
                    max = new Vector3(Math.Max(max.x, corner.x), Math.Max(max.y, corner.y), 0f);
                }
                Vector3 center = transform.TransformPoint(m_Offset);
                return new Bounds(new Vector3((min.x + max.x) * 0.5f, (min.y + max.y) * 0.5f, center.z), new Vector3(max.x - min.x, max.y - min.y, 0f));
            }
        }

        /// <summary>
        /// Fills results with the colliders overlapping this one (those of its own Rigidbody2D left
        /// out, as Unity does); returns how many.
        /// </summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            int count = 0;
            if (!isActiveAndEnabled)
                return 0;
            foreach (Collider2D other in Physics2D.Live())
            {
                if (count == results.Length)
                    break;
                if (other == this || (other.isTrigger && !contactFilter.useTriggers) || Physics2D.SameBody(this, other) || !Physics2D.Overlap(this, other))
                    continue;
                results[count++] = other;
            }
            return count;
        }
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
        /// <summary>The trigger pairs touching at the last step.</summary>
        static HashSet<(Collider2D, Collider2D)> sTouching = new HashSet<(Collider2D, Collider2D)>();

        /// <summary>Both colliders are live and their boxes overlap or touch.</summary>
        public static bool IsTouching(Collider2D collider1, Collider2D collider2)
        {
            return collider1.isActiveAndEnabled && collider2.isActiveAndEnabled && Overlap(collider1, collider2, true);
        }

        /// <summary>The live collider whose box holds the point; of several, the one with the lowest z, then the last made.</summary>
        public static Collider2D OverlapPoint(Vector2 point)
        {
            Collider2D found = null;
            foreach (Collider2D c in Live())
            {
                Bounds box = c.bounds;
                if (Math.Abs(point.x - box.center.x) <= box.extents.x && Math.Abs(point.y - box.center.y) <= box.extents.y &&
                    (found == null || box.center.z <= found.bounds.center.z))
                    found = c;
            }
            return found;
        }

        /// <summary>Only the zero direction the app casts is followed: the hit is the collider at the origin.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            Collider2D found = OverlapPoint(origin);
            return new RaycastHit2D { collider = found, point = found != null ? origin : Vector2.zero };
        }

        /// <summary>The enabled colliders on active objects; destroyed ones are forgotten.</summary>
        internal static List<Collider2D> Live()
        {
            Collider2D.sAll.RemoveAll(c => c.mDestroyed);
            return Collider2D.sAll.FindAll(c => c.isActiveAndEnabled);
        }

        internal static bool SameBody(Collider2D a, Collider2D b)
        {
            Rigidbody2D body = a.attachedRigidbody;
            return body != null && body == b.attachedRigidbody;
        }

        /// <summary>The two boxes share some area (touching edges count only when asked).</summary>
        internal static bool Overlap(Collider2D a, Collider2D b, bool orTouch = false)
        {
            Bounds p = a.bounds;
            Bounds q = b.bounds;
            float dx = p.extents.x + q.extents.x - Math.Abs(p.center.x - q.center.x);
            float dy = p.extents.y + q.extents.y - Math.Abs(p.center.y - q.center.y);
            return orTouch ? dx >= 0f && dy >= 0f : dx > 0f && dy > 0f;
        }

        /// <summary>
        /// One physics step: a pair with a trigger and a Rigidbody2D on at least one side (not the
        /// same one) sends OnTriggerEnter2D when it starts to overlap, OnTriggerStay2D while it
        /// does and OnTriggerExit2D when it stops, to the scripts on each collider's object and on
        /// its Rigidbody2D's object; each side is told of the other collider.
        /// </summary>
        internal static void Step()
        {
            List<Collider2D> live = Live();
            HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < live.Count; i++)
            {
                Collider2D a = live[i];
                Rigidbody2D bodyA = a.attachedRigidbody;
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider2D b = live[j];
                    if (!a.isTrigger && !b.isTrigger)
                        continue;
                    Rigidbody2D bodyB = b.attachedRigidbody;
                    if ((bodyA == null && bodyB == null) || (bodyA != null && bodyA == bodyB) || !Overlap(a, b))
                        continue;
                    touching.Add((a, b));
                }
            }

            HashSet<(Collider2D, Collider2D)> before = sTouching;
            sTouching = touching;
            foreach ((Collider2D, Collider2D) pair in before)
                if (!touching.Contains(pair))
                    Tell(pair, "OnTriggerExit2D");
            foreach ((Collider2D, Collider2D) pair in touching)
                Tell(pair, before.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
        }

        internal static void Reset() { sTouching = new HashSet<(Collider2D, Collider2D)>(); }

        static void Tell((Collider2D, Collider2D) pair, string message)
        {
            TellSide(pair.Item1, pair.Item2, message);
            TellSide(pair.Item2, pair.Item1, message);
        }

        /// <summary>Objects made inactive hear nothing.</summary>
        static void TellSide(Collider2D self, Collider2D other, string message)
        {
            if (self.mDestroyed || other.mDestroyed)
                return;
            GameObject go = self.gameObject;
            Rigidbody2D body = self.attachedRigidbody;
            Messages.SendToObject(go, message, other);
            if (body != null && body.gameObject != go)
                Messages.SendToObject(body.gameObject, message, other);
        }
    }
}
