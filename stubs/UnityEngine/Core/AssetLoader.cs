// Stands in for the prefabs and assets that Unity builds into a player: Resources.Load reads them
// here from JSON files under <output>/Resources (copied from src/Resources), one file a prefab or
// ScriptableObject asset, and builds the object they describe. A loaded prefab is an asset object:
// it never wakes; its clones do.
//
// Prefab: {"name", "active", "components": [{"type": T, field: value, ...}], "children": [...]}; a child
// may be "@Path", a copy of that prefab file built in place.
// Asset:  {"type": T, field: value, ...} (a ScriptableObject).
// Values: numbers, strings, bools, enums (name or number), nested [Serializable] classes as objects,
// arrays and lists as arrays, "#A/B" (object at that path from the prefab root, or its component of
// the field's type; "#" = the root), "@Path" (another Resources file), a plain string for an art
// field (a blank placeholder of that name), null. Events take persistent listeners:
// ["Type.Method", "Type.Method(arg)"], Type a component on this object or an ancestor. A script's
// field named "type" is written "m_type" (the component's own "type" names its class).
// A single Component or GameObject reference of a script that the file leaves out gets a blank
// child object named after the field, carrying a component of the field's type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class AssetLoader
    {
        /// <summary>Unity stops serializing nested plain classes at this depth.</summary>
        const int MaxDepth = 10;

        static readonly JsonDocumentOptions sJsonOptions = new JsonDocumentOptions
        {
            CommentHandling = JsonCommentHandling.Skip,
            AllowTrailingCommas = true
        };

        static readonly Dictionary<string, Object> sBuilt = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), Object> sPlaceholders = new Dictionary<(Type, string), Object>();
        static readonly Dictionary<string, List<Type>> sTypesByName = new Dictionary<string, List<Type>>();
        static int sIndexedAssemblies = -1;
        static bool sScriptsLoaded;

        /// <summary>The folder the JSON files are read from.</summary>
        internal static string Folder { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }

        /// <summary>What one file's building needs: its name for messages and its prefab root for "#" paths.</summary>
        sealed class FileContext
        {
            public string File;
            public GameObject Root;
        }

        sealed class PendingComponent
        {
            public Component Component;
            public JsonElement Json;
            public string Key;
        }

        /// <summary>Builds the prefab or asset stored under path, once; null when there is no such file.</summary>
        internal static Object Load(string path)
        {
            Object built;
            if (sBuilt.TryGetValue(path, out built))
                return built;
            string file = Path.Combine(Folder, path + ".json");
            if (!File.Exists(file))
                return null;

            FileContext context = new FileContext { File = "Resources/" + path + ".json" };
            JsonDocument document;
            try
            {
                document = JsonDocument.Parse(File.ReadAllText(file), sJsonOptions);
            }
            catch (JsonException e)
            {
                Debug.LogError(context.File + ": not valid JSON: " + e.Message);
                return null;
            }
            using (document)
            {
                JsonElement json = document.RootElement;
                if (json.ValueKind != JsonValueKind.Object)
                {
                    Debug.LogError(context.File + ": expected an object at the top");
                    return null;
                }
                string defaultName = path.Substring(path.LastIndexOf('/') + 1);
                JsonElement unused;
                if (json.TryGetProperty("type", out unused) && !json.TryGetProperty("components", out unused))
                    return BuildAsset(context, path, defaultName, json);
                return BuildPrefab(context, path, defaultName, json);
            }
        }

        internal static void Reset()
        {
            sBuilt.Clear();
            sPlaceholders.Clear();
        }

        // ---- Prefabs ----

        static GameObject BuildPrefab(FileContext context, string path, string defaultName, JsonElement json)
        {
            List<PendingComponent> pending = new List<PendingComponent>();
            GameObject root = BuildNode(context, json, defaultName, null, pending, string.Empty);
            context.Root = root;
            // Registered before its fields are read, so a reference back to this file finds it.
            sBuilt[path] = root;

            List<HashSet<FieldInfo>> listed = new List<HashSet<FieldInfo>>();
            foreach (PendingComponent p in pending)
                listed.Add(SetMembers(context, p.Component, p.Json, p.Component.gameObject, p.Key, 0, "type"));
            for (int i = 0; i < pending.Count; i++)
                FillMissing(context, pending[i].Component, listed[i], pending[i].Component.gameObject, pending[i].Key, 0);
            foreach (PendingComponent p in pending)
            {
                ISerializationCallbackReceiver receiver = p.Component as ISerializationCallbackReceiver;
                if (receiver != null)
                    receiver.OnAfterDeserialize();
            }
            return root;
        }

        static GameObject BuildNode(FileContext context, JsonElement json, string defaultName, Transform parent, List<PendingComponent> pending, string nodePath)
        {
            string name = defaultName;
            bool active = true;
            JsonElement components = default(JsonElement);
            JsonElement children = default(JsonElement);
            foreach (JsonProperty property in json.EnumerateObject())
            {
                switch (property.Name)
                {
                    case "name":
                        if (property.Value.ValueKind == JsonValueKind.String)
                            name = property.Value.GetString();
                        else
                            Error(context, NodeKey(nodePath, name) + ".name", "expected a string");
                        break;
                    case "active":
                        if (property.Value.ValueKind == JsonValueKind.True || property.Value.ValueKind == JsonValueKind.False)
                            active = property.Value.GetBoolean();
                        else
                            Error(context, NodeKey(nodePath, name) + ".active", "expected true or false");
                        break;
                    case "components":
                        components = property.Value;
                        break;
                    case "children":
                        children = property.Value;
                        break;
                    default:
                        Error(context, NodeKey(nodePath, name) + "." + property.Name, "unknown key (an object takes name, active, components, children)");
                        break;
                }
            }

            GameObject go = new GameObject(name, true);
            go.mActiveSelf = active;
            if (parent != null)
            {
                go.transform.mParent = parent;
                parent.mChildren.Add(go.transform);
            }
            string path = parent == null ? string.Empty : (nodePath.Length == 0 ? name : nodePath + "/" + name);
            string key = NodeKey(path, name);

            if (components.ValueKind == JsonValueKind.Array)
            {
                int index = 0;
                foreach (JsonElement entry in components.EnumerateArray())
                {
                    AddComponent(context, go, entry, key + ".components[" + index + "]", pending);
                    index++;
                }
            }
            else if (components.ValueKind != JsonValueKind.Undefined)
                Error(context, key + ".components", "expected an array");

            if (children.ValueKind == JsonValueKind.Array)
            {
                int index = 0;
                foreach (JsonElement child in children.EnumerateArray())
                {
                    if (child.ValueKind == JsonValueKind.Object)
                        BuildNode(context, child, "GameObject", go.transform, pending, path);
                    else if (child.ValueKind == JsonValueKind.String && child.GetString().StartsWith("@", StringComparison.Ordinal) && Load(child.GetString().Substring(1)) is GameObject nested)
                        Cloner.CloneNested(nested, go.transform);
                    else
                        Error(context, key + ".children[" + index + "]", "expected an object or \"@Path\" of a prefab file");
                    index++;
                }
            }
            else if (children.ValueKind != JsonValueKind.Undefined)
                Error(context, key + ".children", "expected an array");
            return go;
        }

        static string NodeKey(string path, string name) { return path.Length == 0 ? name : path; }

        static void AddComponent(FileContext context, GameObject go, JsonElement entry, string key, List<PendingComponent> pending)
        {
            JsonElement typeName;
            if (entry.ValueKind != JsonValueKind.Object || !entry.TryGetProperty("type", out typeName) || typeName.ValueKind != JsonValueKind.String)
            {
                Error(context, key, "a component is an object with a \"type\"");
                return;
            }
            Type type = FindType(context, typeName.GetString(), typeof(Component), key + ".type");
            if (type == null)
                return;
            Component component;
            if (typeof(Transform).IsAssignableFrom(type))
                component = go.transform;
            else if (type.IsAbstract)
            {
                Error(context, key + ".type", type.Name + " is abstract");
                return;
            }
            else
            {
                component = (Component)Activator.CreateInstance(type, true);
                go.AttachComponent(component);
            }
            pending.Add(new PendingComponent { Component = component, Json = entry, Key = key + " " + type.Name });
        }

        // ---- Assets ----

        static Object BuildAsset(FileContext context, string path, string defaultName, JsonElement json)
        {
            JsonElement typeName = json.GetProperty("type");
            if (typeName.ValueKind != JsonValueKind.String)
            {
                Error(context, "type", "expected a type name");
                return null;
            }
            Type type = FindType(context, typeName.GetString(), typeof(ScriptableObject), "type");
            if (type == null)
                return null;
            if (type.IsAbstract)
            {
                Error(context, "type", type.Name + " is abstract");
                return null;
            }
            ScriptableObject asset = (ScriptableObject)Activator.CreateInstance(type, true);
            JsonElement name;
            asset.name = json.TryGetProperty("name", out name) && name.ValueKind == JsonValueKind.String ? name.GetString() : defaultName;
            sBuilt[path] = asset;

            HashSet<FieldInfo> listed = SetMembers(context, asset, json, null, type.Name, 0, "type", "name");
            FillMissing(context, asset, listed, null, type.Name, 0);
            ISerializationCallbackReceiver receiver = asset as ISerializationCallbackReceiver;
            if (receiver != null)
                receiver.OnAfterDeserialize();
            asset.Wake();
            return asset;
        }

        // ---- Fields ----

        /// <summary>Sets the fields (or engine properties) the JSON object lists; returns the fields set.</summary>
        static HashSet<FieldInfo> SetMembers(FileContext context, object target, JsonElement json, GameObject owner, string key, int depth, params string[] reserved)
        {
            HashSet<FieldInfo> listed = new HashSet<FieldInfo>();
            Type type = target.GetType();
            foreach (JsonProperty property in json.EnumerateObject())
            {
                if (Array.IndexOf(reserved, property.Name) >= 0)
                    continue;
                string memberKey = key + "." + property.Name;
                FieldInfo field = FindField(type, property.Name);
                // A script's field named like a reserved key ("type") is written "m_type".
                if (field == null && property.Name.StartsWith("m_", StringComparison.Ordinal) && Array.IndexOf(reserved, property.Name.Substring(2)) >= 0)
                    field = FindField(type, property.Name.Substring(2));
                if (field != null)
                {
                    bool ok;
                    object value = ReadValue(context, property.Value, field.FieldType, field.GetValue(target), owner, memberKey, depth, out ok);
                    if (ok)
                    {
                        field.SetValue(target, value);
                        listed.Add(field);
                    }
                    continue;
                }
                PropertyInfo engineProperty = FindEngineProperty(type, property.Name);
                if (engineProperty != null)
                {
                    bool ok;
                    object value = ReadValue(context, property.Value, engineProperty.PropertyType, engineProperty.GetValue(target), owner, memberKey, depth, out ok);
                    if (ok)
                        engineProperty.SetValue(target, value);
                    continue;
                }
                Error(context, memberKey, "no serialized field '" + property.Name + "' on " + type.Name);
            }
            return listed;
        }

        /// <summary>
        /// The serialized field of that name; for a field of an engine class, Unity's property name
        /// also finds its field (isOn: m_IsOn, text: m_text), so no setter's side effect runs.
        /// </summary>
        static FieldInfo FindField(Type type, string name)
        {
            FieldInfo alias = null;
            string capitalized = "m_" + char.ToUpperInvariant(name[0]) + name.Substring(1);
            string prefixed = "m_" + name;
            foreach (FieldInfo field in Cloner.SerializedFields(type))
            {
                if (field.Name == name)
                    return field;
                if (alias == null && IsEngineMember(field) && (field.Name == capitalized || field.Name == prefixed))
                    alias = field;
            }
            return alias;
        }

        static PropertyInfo FindEngineProperty(Type type, string name)
        {
            PropertyInfo property = type.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
            if (property == null || !property.CanWrite || !IsEngineMember(property) || property.GetIndexParameters().Length != 0)
                return null;
            return property;
        }

        static bool IsEngineMember(MemberInfo member) { return member.DeclaringType.Assembly == typeof(AssetLoader).Assembly; }

        static object ReadValue(FileContext context, JsonElement json, Type type, object current, GameObject owner, string key, int depth, out bool ok)
        {
            ok = true;
            if (json.ValueKind == JsonValueKind.Null)
            {
                if (!type.IsValueType)
                    return null;
                return Fail(context, key, type.Name + " can't be null", out ok);
            }
            if (type == typeof(string))
            {
                if (json.ValueKind == JsonValueKind.String)
                    return json.GetString();
                return Fail(context, key, "expected a string", out ok);
            }
            if (type == typeof(bool))
            {
                if (json.ValueKind == JsonValueKind.True || json.ValueKind == JsonValueKind.False)
                    return json.GetBoolean();
                return Fail(context, key, "expected true or false", out ok);
            }
            if (type.IsEnum)
                return ReadEnum(context, json, type, key, out ok);
            if (type.IsPrimitive)
                return ReadNumber(context, json, type, key, out ok);
            if (typeof(Object).IsAssignableFrom(type))
                return ReadReference(context, json, type, key, out ok);
            if (typeof(UnityEventBase).IsAssignableFrom(type) && json.ValueKind == JsonValueKind.Array)
                return ReadListeners(context, json, type, current, owner, key, out ok);

            Type element = Cloner.ElementType(type);
            if (element != null)
            {
                if (json.ValueKind != JsonValueKind.Array)
                    return Fail(context, key, "expected an array", out ok);
                List<object> items = new List<object>();
                int index = 0;
                foreach (JsonElement item in json.EnumerateArray())
                {
                    bool itemOk;
                    object value = ReadValue(context, item, element, null, owner, key + "[" + index + "]", depth + 1, out itemOk);
                    items.Add(itemOk ? value : (element.IsValueType ? Activator.CreateInstance(element) : null));
                    index++;
                }
                if (type.IsArray)
                {
                    Array array = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++)
                        array.SetValue(items[i], i);
                    return array;
                }
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in items)
                    list.Add(item);
                return list;
            }

            if (json.ValueKind == JsonValueKind.Object && !type.IsAbstract && !type.IsInterface)
            {
                object instance = type.IsValueType ? (current ?? Activator.CreateInstance(type)) : New(type);
                HashSet<FieldInfo> listed = SetMembers(context, instance, json, owner, key, depth + 1);
                FillMissing(context, instance, listed, owner, key, depth + 1);
                return instance;
            }
            return Fail(context, key, "can't read " + json.ValueKind.ToString().ToLowerInvariant() + " as " + type.Name, out ok);
        }

        static object ReadEnum(FileContext context, JsonElement json, Type type, string key, out bool ok)
        {
            ok = true;
            if (json.ValueKind == JsonValueKind.Number)
            {
                long number;
                if (json.TryGetInt64(out number))
                    return Enum.ToObject(type, number);
            }
            else if (json.ValueKind == JsonValueKind.String)
            {
                object value;
                string text = json.GetString();
                if (text.Length > 0 && !char.IsDigit(text[0]) && text[0] != '-' && Enum.TryParse(type, text, false, out value))
                    return value;
            }
            return Fail(context, key, "expected a " + type.Name + " name (" + string.Join(", ", Enum.GetNames(type)) + ") or number", out ok);
        }

        static object ReadNumber(FileContext context, JsonElement json, Type type, string key, out bool ok)
        {
            ok = true;
            if (json.ValueKind == JsonValueKind.Number)
            {
                try
                {
                    if (type == typeof(float))
                        return (float)json.GetDouble();
                    if (type == typeof(double))
                        return json.GetDouble();
                    long whole;
                    if (json.TryGetInt64(out whole))
                        return Convert.ChangeType(whole, type, CultureInfo.InvariantCulture);
                }
                catch (OverflowException)
                {
                    return Fail(context, key, "number out of range for " + type.Name, out ok);
                }
                return Fail(context, key, "expected a whole number", out ok);
            }
            return Fail(context, key, "expected a number", out ok);
        }

        static object ReadReference(FileContext context, JsonElement json, Type type, string key, out bool ok)
        {
            ok = true;
            if (json.ValueKind != JsonValueKind.String)
                return Fail(context, key, "expected \"#path\", \"@Path\" or a placeholder name for " + type.Name, out ok);
            string text = json.GetString();
            bool sceneType = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);

            if (text.StartsWith("#", StringComparison.Ordinal))
            {
                if (context.Root == null)
                    return Fail(context, key, "\"#\" paths only work inside a prefab", out ok);
                GameObject target = FindPath(context.Root, text.Substring(1));
                if (target == null)
                    return Fail(context, key, "no object at path '" + text + "' in this prefab", out ok);
                return OfType(context, target, type, text, key, out ok);
            }
            if (text.StartsWith("@", StringComparison.Ordinal))
            {
                Object asset = Load(text.Substring(1));
                if (asset == null)
                    return Fail(context, key, "no file Resources/" + text.Substring(1) + ".json", out ok);
                if (type.IsInstanceOfType(asset))
                    return asset;
                if (asset is GameObject)
                    return OfType(context, (GameObject)asset, type, text, key, out ok);
                return Fail(context, key, text + " is a " + asset.GetType().Name + ", not a " + type.Name, out ok);
            }
            if (sceneType || type == typeof(Object) || type.IsAbstract)
                return Fail(context, key, "expected \"#path\" or \"@Path\" for " + type.Name, out ok);
            return Placeholder(type, text);
        }

        static object OfType(FileContext context, GameObject target, Type type, string reference, string key, out bool ok)
        {
            ok = true;
            if (type.IsInstanceOfType(target))
                return target;
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component component = target.GetComponent(type);
                if (component != null)
                    return component;
                return Fail(context, key, "no " + type.Name + " on '" + reference + "'", out ok);
            }
            return Fail(context, key, reference + " is an object, not a " + type.Name, out ok);
        }

        static GameObject FindPath(GameObject root, string path)
        {
            if (path.Length == 0)
                return root;
            Transform found = root.transform.Find(path);
            return found != null ? found.gameObject : null;
        }

        /// <summary>Art (sprites, textures, sounds, videos, materials, fonts): a blank object with that name, one per name.</summary>
        static Object Placeholder(Type type, string name)
        {
            Object placeholder;
            if (!sPlaceholders.TryGetValue((type, name), out placeholder))
            {
                placeholder = (Object)Activator.CreateInstance(type, true);
                placeholder.name = name;
                sPlaceholders[(type, name)] = placeholder;
            }
            return placeholder;
        }

        // ---- Persistent listeners ----

        static object ReadListeners(FileContext context, JsonElement json, Type type, object current, GameObject owner, string key, out bool ok)
        {
            ok = true;
            UnityEventBase unityEvent = (UnityEventBase)(current ?? New(type));
            unityEvent.PersistentCalls.Clear();
            int index = 0;
            foreach (JsonElement item in json.EnumerateArray())
            {
                string itemKey = key + "[" + index++ + "]";
                if (item.ValueKind != JsonValueKind.String)
                {
                    Error(context, itemKey, "expected \"Type.Method\" or \"Type.Method(argument)\"");
                    continue;
                }
                PersistentCall call = ReadListener(context, item.GetString(), owner, itemKey);
                if (call != null)
                    unityEvent.PersistentCalls.Add(call);
            }
            return unityEvent;
        }

        static PersistentCall ReadListener(FileContext context, string text, GameObject owner, string key)
        {
            int paren = text.IndexOf('(');
            string head = paren < 0 ? text : text.Substring(0, paren);
            int dot = head.LastIndexOf('.');
            if (dot <= 0 || dot == head.Length - 1 || (paren >= 0 && !text.EndsWith(")", StringComparison.Ordinal)))
            {
                Error(context, key, "'" + text + "' is not \"Type.Method\" or \"Type.Method(argument)\"");
                return null;
            }
            if (owner == null)
            {
                Error(context, key, "listeners need an object: only prefabs can have them");
                return null;
            }
            string typeName = head.Substring(0, dot);
            string methodName = head.Substring(dot + 1);
            Type type = FindType(context, typeName, typeof(Component), key);
            if (type == null)
                return null;
            Component target = null;
            // Unity lets a persistent listener target any object; here only a component on the
            // listener's own object or on an ancestor can be found, and the nearest one wins.
            for (Transform t = owner.transform; t != null && target == null; t = t.mParent)
                target = t.gameObject.GetComponent(type);
            if (target == null)
            {
                Error(context, key, "no " + typeName + " on this object or an ancestor");
                return null;
            }

            List<MethodInfo> methods = new List<MethodInfo>();
            foreach (MethodInfo method in target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
                if (method.Name == methodName && method.GetParameters().Length <= 1)
                    methods.Add(method);
            if (methods.Count == 0)
            {
                Error(context, key, "no public method " + methodName + " with at most one parameter on " + target.GetType().Name);
                return null;
            }
            if (paren < 0)
                return new PersistentCall(target, methodName);

            string literal = text.Substring(paren + 1, text.Length - paren - 2).Trim();
            foreach (MethodInfo method in methods)
            {
                ParameterInfo[] parameters = method.GetParameters();
                if (parameters.Length != 1)
                    continue;
                object argument;
                if (ParseArgument(literal, parameters[0].ParameterType, out argument))
                    return new PersistentCall(target, methodName, argument);
            }
            Error(context, key, "no " + methodName + " on " + target.GetType().Name + " takes the argument " + literal + " (an int, float, bool or 'string')");
            return null;
        }

        static bool ParseArgument(string literal, Type type, out object argument)
        {
            argument = null;
            bool quoted = literal.Length >= 2 && literal[0] == '\'' && literal[literal.Length - 1] == '\'';
            if (type == typeof(string))
            {
                if (quoted)
                    argument = literal.Substring(1, literal.Length - 2);
                return quoted;
            }
            if (quoted)
                return false;
            if (type == typeof(bool))
            {
                bool value;
                if (bool.TryParse(literal, out value) && (literal == "true" || literal == "false"))
                    argument = value;
                return argument != null;
            }
            if (type == typeof(int))
            {
                int value;
                if (int.TryParse(literal, NumberStyles.Integer, CultureInfo.InvariantCulture, out value))
                    argument = value;
                return argument != null;
            }
            if (type == typeof(float))
            {
                float value;
                if (float.TryParse(literal, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    argument = value;
                return argument != null;
            }
            // Unity's persistent calls can also pass an Object argument. Here only string, bool,
            // int and float literals are read, so a method with any other parameter type matches
            // no literal.
            return false;
        }

        // ---- Defaults for what the file leaves out ----

        /// <summary>
        /// Unity's loading leaves no serialized array or plain class null: arrays come out empty and
        /// classes as new instances. A single Component or GameObject reference of a script (not of an
        /// engine class, whose references are optional) gets a blank child named after the field.
        /// </summary>
        static void FillMissing(FileContext context, object target, HashSet<FieldInfo> listed, GameObject owner, string key, int depth)
        {
            foreach (FieldInfo field in Cloner.SerializedFields(target.GetType()))
            {
                if (listed.Contains(field))
                    continue;
                Type type = field.FieldType;
                object value = field.GetValue(target);
                Type element = Cloner.ElementType(type);
                if (element != null)
                {
                    if (value == null)
                        field.SetValue(target, type.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(type));
                    continue;
                }
                if (typeof(Object).IsAssignableFrom(type))
                {
                    bool sceneType = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
                    // Unity leaves an unassigned Component or GameObject reference null. Here such
                    // a field of a script gets a blank child object instead, while the nesting
                    // depth is below MaxDepth.
                    if (ReferenceEquals(value, null) && sceneType && !type.IsAbstract && !IsEngineMember(field) && depth < MaxDepth)
                        field.SetValue(target, Blank(context, type, field.Name, owner, key + "." + field.Name, depth));
                    continue;
                }
                if (type.IsValueType || type == typeof(string) || type.IsAbstract || !Cloner.IsSerializableType(type) || depth >= MaxDepth)
                    continue;
                if (value == null)
                {
                    value = New(type);
                    field.SetValue(target, value);
                }
                FillMissing(context, value, new HashSet<FieldInfo>(), owner, key + "." + field.Name, depth + 1);
            }
        }

        static Object Blank(FileContext context, Type type, string name, GameObject owner, string key, int depth)
        {
            GameObject go = new GameObject(name, true);
            if (owner != null)
            {
                go.transform.mParent = owner.transform;
                owner.transform.mChildren.Add(go.transform);
            }
            if (type == typeof(GameObject))
                return go;
            if (typeof(Transform).IsAssignableFrom(type))
                return go.transform;
            Component component = (Component)Activator.CreateInstance(type, true);
            go.AttachComponent(component);
            FillMissing(context, component, new HashSet<FieldInfo>(), go, key, depth + 1);
            return component;
        }

        static object New(Type type)
        {
            ConstructorInfo constructor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return constructor != null ? constructor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // ---- Types ----

        /// <summary>A class by simple or full name in the game's scripts or the engine, deriving from baseType.</summary>
        static Type FindType(FileContext context, string name, Type baseType, string key)
        {
            IndexTypes();
            List<Type> candidates;
            if (!sTypesByName.TryGetValue(name, out candidates))
                candidates = new List<Type>();
            List<Type> matching = candidates.FindAll(t => baseType.IsAssignableFrom(t));
            if (matching.Count == 1)
                return matching[0];
            if (matching.Count > 1)
            {
                List<Type> exact = matching.FindAll(t => t.FullName == name);
                if (exact.Count == 1)
                    return exact[0];
                Error(context, key, "type name '" + name + "' is ambiguous (" + string.Join(", ", matching.ConvertAll(t => t.FullName)) + "); use the full name");
                return null;
            }
            if (candidates.Count > 0)
                Error(context, key, "type '" + name + "' is not a " + baseType.Name);
            else
                Error(context, key, "unknown type '" + name + "'");
            return null;
        }

        /// <summary>Indexes the types of the engine and of every loaded assembly that uses it, the game's scripts first loaded.</summary>
        static void IndexTypes()
        {
            if (!sScriptsLoaded)
            {
                sScriptsLoaded = true;
                try
                {
                    Assembly.Load(new AssemblyName("Assembly-CSharp"));
                }
                catch (IOException)
                {
                }
            }
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            if (assemblies.Length == sIndexedAssemblies)
                return;
            sIndexedAssemblies = assemblies.Length;
            sTypesByName.Clear();
            Assembly engine = typeof(AssetLoader).Assembly;
            foreach (Assembly assembly in assemblies)
            {
                if (assembly != engine && !Array.Exists(assembly.GetReferencedAssemblies(), r => r.Name == engine.GetName().Name))
                    continue;
                Type[] types;
                try
                {
                    types = assembly.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type type in types)
                {
                    if (type == null || type.IsGenericTypeDefinition)
                        continue;
                    AddType(type.Name, type);
                    if (type.FullName != type.Name)
                        AddType(type.FullName, type);
                }
            }
        }

        static void AddType(string name, Type type)
        {
            List<Type> list;
            if (!sTypesByName.TryGetValue(name, out list))
                sTypesByName[name] = list = new List<Type>();
            list.Add(type);
        }

        // ---- Messages ----

        static void Error(FileContext context, string key, string message)
        {
            Debug.LogError(context.File + ": " + key + ": " + message);
        }

        static object Fail(FileContext context, string key, string message, out bool ok)
        {
            Error(context, key, message);
            ok = false;
            return null;
        }
    }
}
