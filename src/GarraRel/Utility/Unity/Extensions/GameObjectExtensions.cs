/*
 * Extension helpers on GameObject and Transform for getting or adding Behaviours, destroying
 * components or children, searching and listing the hierarchy, and setting the layer or sorting
 * layer on a whole subtree. The Transform and GameObject overloads forward to one another, and
 * SetLayer builds on GetChildren.
 */
using System.Collections.Generic;

using UnityEngine;

namespace GarraRel.Utility.Unity.Extensions
{
    public static class GameObjectExtensions
    {
        /// <summary>
        /// The Behaviour constraint rules out types that derive only from Component, such as
        /// Renderer or Collider.
        /// </summary>
        public static T GetOrAddComponent<T>(this GameObject aGameObject) where T : Behaviour
        {
            T component = aGameObject.GetComponent<T>();
            // Unity's null test, so a destroyed component or the editor's placeholder for a
            // missing one is replaced by a new component.
            if(component == null)
            {
                component = aGameObject.AddComponent<T>();
            }
            return component;
        }

        /// <summary>
        /// Same as the GameObject overload, looking up and adding on the component's own
        /// GameObject.
        /// </summary>
        public static T GetOrAddComponent<T>(this Behaviour aComponent) where T : Behaviour
        {
            T component = aComponent.GetComponent<T>();
            if (component == null)
            {
                component = aComponent.gameObject.AddComponent<T>();
            }
            return component;
        }

        public static void DestroyComponent<T>(this GameObject aGameObject) where T : Behaviour
        {
            T component = aGameObject.GetComponent<T>();
            if (component != null)
            {
                // Object.Destroy is deferred to the end of the frame, so GetComponent still finds
                // the component until then.
                Object.Destroy(component);
            }
        }

        public static void DestroyComponent<T>(this Behaviour aComponent) where T : Behaviour
        {
            T component = aComponent.GetComponent<T>();
            if (component != null)
            {
                Object.Destroy(component);
            }
        }

        /// <summary>
        /// GetComponentsInChildren puts the object's own transform first, so removing index 0 drops
        /// it; an inactive object, with inactive ones excluded, gives an empty list. The list is depth
        /// first through the whole hierarchy, not only direct children.
        /// </summary>
        public static IList<Transform> GetChildren(this GameObject aGameObject, bool aIncludeSelf = false, bool aIncludeInactive = false)
        {
            List<Transform> children = new List<Transform>();
            aGameObject.GetComponentsInChildren<Transform>(aIncludeInactive, children);
            if (!aIncludeSelf && children.Count > 0)
            {
                children.RemoveAt(0);
            }
            return children;
        }

        public static IList<Transform> GetChildren(this Transform aTransform, bool aIncludeSelf = false, bool aIncludeInactive = false)
        {
            return GetChildren(aTransform.gameObject, aIncludeSelf, aIncludeInactive);
        }

        public static Transform GetFirstChild(this GameObject aGameObject)
        {
            return GetFirstChild(aGameObject.transform);
        }

        public static Transform GetFirstChild(this Transform aTransform)
        {
            if (aTransform.childCount > 0)
            {
                return aTransform.GetChild(0);
            }
            else
            {
                return null;
            }
        }

        public static Transform GetFirstChild(this GameObject aGameObject, string aName)
        {
            return GetFirstChild(aGameObject.transform, aName);
        }

        /// <summary>
        /// Depth-first search that checks each direct child, then its whole subtree, before the
        /// next sibling; the starting object itself is not compared. Example: if the first child A
        /// has a child named "x" and the second child is also named "x", A's child is returned.
        /// </summary>
        public static Transform GetFirstChild(this Transform aTransform, string aName)
        {
            foreach (Transform child in aTransform)
            {
                if (child.gameObject.name == aName)
                {
                    return child;
                }
                else
                {
                    Transform result = GetFirstChild(child, aName);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        public static void DestroyChildren(this GameObject aGameObject)
        {
            DestroyChildren(aGameObject.transform);
        }

        /// <summary>
        /// Only direct children are destroyed, and their descendants go with them; iterating while
        /// destroying works because Destroy takes effect after the frame.
        /// </summary>
        public static void DestroyChildren(this Transform aTransform)
        {
            foreach (Transform child in aTransform)
            {
                Object.Destroy(child.gameObject);
            }
        }

        public static void DestroyChildren<T>(this GameObject aGameObject)
        {
            DestroyChildren<T>(aGameObject.transform);
        }

        /// <summary>
        /// T needs no constraint, so interfaces work; only each direct child's own object is
        /// checked, not its descendants.
        /// </summary>
        public static void DestroyChildren<T>(this Transform aTransform)
        {
            foreach (Transform child in aTransform)
            {
                T component = child.GetComponent<T>();
                if (component != null)
                {
                    Object.Destroy(child.gameObject);
                }
            }
        }

        public static void SetLayer(this GameObject aGameObject, int aLayer)
        {
            SetLayer(aGameObject.transform, aLayer);
        }

        public static void SetLayer(this Transform aTransform, int aLayer)
        {
            // Includes this object but only active ones, so inactive descendants keep their layer
            // and an inactive root changes nothing.
            IList<Transform> children = aTransform.GetChildren(true);
            int count = children.Count;

            for (int i = 0; i < count; i++)
            {
                children[i].gameObject.layer = aLayer;
            }
        }

        public static void SetSortingLayer(this GameObject aGameObject, int aLayerId)
        {
            SetSortingLayer(aGameObject.transform, aLayerId);
        }

        public static void SetSortingLayer(this Transform aTransform, int aLayerId)
        {
            // Also includes this object's renderers and, by default, skips inactive ones.
            IList<Renderer> renderers = aTransform.GetComponentsInChildren<Renderer>();
            int count = renderers.Count;
            
            for (int i = 0; i < count; i++)
            {
                renderers[i].sortingLayerID = aLayerId;
            }
        }

    }
}
