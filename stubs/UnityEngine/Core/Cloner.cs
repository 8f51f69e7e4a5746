// Stands in for Unity's object cloning (Object.Instantiate): copies a GameObject tree and the
// serialized fields of its components, pointing references inside the tree at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        /// <summary>Unity stops serializing nested plain classes at this depth.</summary>
        const int MaxDepth = 10;

        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
                throw new ArgumentException("The Object you want to instantiate is null.");

            GameObject source = original as GameObject;
            if (source == null && original is Component)
                source = ((Component)original).gameObject;
            if (source == null)
                return CloneAsset(original);

            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, map, pairs);
            clone.name = source.name + "(Clone)";

            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                ISerializationCallbackReceiver receiver = pair.Key as ISerializationCallbackReceiver;
                if (receiver != null)
                    receiver.OnBeforeSerialize();
                CopyFields(pair.Key, pair.Value, map, 0);
                receiver = pair.Value as ISerializationCallbackReceiver;
                if (receiver != null)
                    receiver.OnAfterDeserialize();
            }
            MarkInScene(clone);

            Transform t = clone.transform;
            if (parent != null)
            {
                t.mParent = parent;
                parent.mChildren.Add(t);
            }
            else
                EngineLoop.AddRoot(clone);
            if (position.HasValue)
            {
                t.position = position.Value;
                t.rotation = rotation.Value;
            }
            else if (parent != null && worldSpace)
            {
                t.position = source.transform.position;
                t.rotation = source.transform.rotation;
            }

            if (clone.activeInHierarchy)
                GameObject.HierarchyActivationChanged(clone, true);
            return original is GameObject ? clone : (Object)map[original];
        }

        /// <summary>Copies a prefab asset under a node of another prefab asset (a nested prefab file).</summary>
        internal static GameObject CloneNested(GameObject source, Transform parent)
        {
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject clone = CloneTree(source, map, pairs);
            foreach (KeyValuePair<Component, Component> pair in pairs)
                CopyFields(pair.Key, pair.Value, map, 0);
            clone.transform.mParent = parent;
            parent.mChildren.Add(clone.transform);
            return clone;
        }

        /// <summary>Builds the copy of the tree without running any callback; it is not in the scene yet.</summary>
        static GameObject CloneTree(GameObject source, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject clone = new GameObject(source.name, true);
            clone.mActiveSelf = source.mActiveSelf;
            clone.tag = source.tag;
            clone.layer = source.layer;
            clone.hideFlags = source.hideFlags;
            map[source] = clone;
            foreach (Component c in source.mComponents)
            {
                if (c.mDestroyed)
                    continue;
                Component copy;
                if (c is Transform)
                    copy = clone.transform;
                else
                {
                    copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    clone.AttachComponent(copy);
                }
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in source.transform.mChildren)
            {
                GameObject childClone = CloneTree(child.gameObject, map, pairs);
                childClone.transform.mParent = clone.transform;
                clone.transform.mChildren.Add(childClone.transform);
            }
            return clone;
        }

        static void MarkInScene(GameObject go)
        {
            go.mIsAsset = false;
            foreach (Transform child in go.transform.mChildren)
                MarkInScene(child.gameObject);
        }

        /// <summary>Copies an asset such as a ScriptableObject: its serialized fields, references to itself remapped.</summary>
        static Object CloneAsset(Object original)
        {
            Object clone = (Object)Activator.CreateInstance(original.GetType(), true);
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            map[original] = clone;
            ISerializationCallbackReceiver receiver = original as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnBeforeSerialize();
            CopyFields(original, clone, map, 0);
            clone.name = original.name + "(Clone)";
            receiver = clone as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnAfterDeserialize();
            if (clone is ScriptableObject)
                ((ScriptableObject)clone).Wake();
            return clone;
        }

        /// <summary>Unity's rule: public or [SerializeField], not static, readonly or [NonSerialized], of a serializable type.</summary>
        internal static bool IsSerialized(FieldInfo field)
        {
            if (field.IsStatic || field.IsInitOnly || field.IsDefined(typeof(NonSerializedAttribute), false) || field.IsLiteral)
                return false;
            if (!field.IsPublic && !field.IsDefined(typeof(SerializeField), false))
                return false;
            return IsSerializableType(field.FieldType);
        }

        internal static bool IsSerializableType(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string))
                return true;
            if (typeof(Object).IsAssignableFrom(type))
                return true;
            Type element = ElementType(type);
            if (element != null)
                return ElementType(element) == null && IsSerializableType(element);
            if (type.IsAbstract || type.IsInterface || typeof(Delegate).IsAssignableFrom(type))
                return false;
            if (type.Namespace != null && (type.Namespace == "System" || type.Namespace.StartsWith("System.", StringComparison.Ordinal)))
                return false;
            return type.IsDefined(typeof(SerializableAttribute), false);
        }

        /// <summary>The element type of a one-dimensional array or a List&lt;T&gt;, otherwise null.</summary>
        internal static Type ElementType(Type type)
        {
            if (type.IsArray)
                return type.GetArrayRank() == 1 ? type.GetElementType() : null;
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                return type.GetGenericArguments()[0];
            return null;
        }

        /// <summary>The serialized fields of a type and its bases, down to UnityEngine.Object.</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo field in t.GetFields(flags))
                    if (IsSerialized(field))
                        yield return field;
        }

        static void CopyFields(object source, object target, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo field in SerializedFields(source.GetType()))
                field.SetValue(target, CloneValue(field.GetValue(source), field.FieldType, map, depth));
        }

        static object CloneValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in this stub, while Unity's serializer gives a null field of
            // a plain serializable class a new default instance.
            if (value == null)
                return null;
            if (value is Object)
            {
                object mapped;
                return map.TryGetValue(value, out mapped) ? mapped : value;
            }
            if (type.IsPrimitive || type.IsEnum || value is string)
                return value;

            Type element = ElementType(type);
            if (type.IsArray)
            {
                Array array = (Array)value;
                Array copy = Array.CreateInstance(element, array.Length);
                for (int i = 0; i < array.Length; i++)
                    copy.SetValue(CloneValue(array.GetValue(i), element, map, depth), i);
                return copy;
            }
            if (element != null)
            {
                IList list = (IList)value;
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                    copy.Add(CloneValue(item, element, map, depth));
                return copy;
            }

            if (type.IsValueType)
            {
                // value is already a boxed copy; only its nested fields need copying.
                CopyFields(value, value, map, depth + 1);
                return value;
            }
            if (depth >= MaxDepth)
                return null;
            // The copy takes the value's runtime type, while Unity's serializer, without
            // SerializeReference, keeps plain classes by the field's declared type, so a derived
            // instance comes back as its base type.
            Type runtimeType = value.GetType();
            object clone = runtimeType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(runtimeType, true)
                : RuntimeHelpers.GetUninitializedObject(runtimeType);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }
    }
}
