// Stand-in for Unity's serialization (Unity is not here): Instantiate's deep copy of an object tree, and the serialized
// references of scene objects, which the scenes (not here) would have held and are supplied when null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Dictionary<Type, FieldInfo[]> copiedFields = new Dictionary<Type, FieldInfo[]>();
        static readonly Assembly stubs = typeof(Engine).Assembly;

        static bool IsProject(Type t) => t.Assembly != stubs;

        static bool IsCore(Type t) => t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour)
            || t == typeof(MonoBehaviour) || typeof(Transform).IsAssignableFrom(t);

        static bool Marked(Type t) => t.IsDefined(typeof(SerializableAttribute), false);

        static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSerializable(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)
            || t.IsValueType && !IsProject(t) || IsProject(t) && Marked(t);

        /// <summary>Public or [SerializeField] instance fields, as Unity serializes them.</summary>
        static FieldInfo[] SerializedFields(Type type)
        {
            if (!serializedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
                    list.AddRange(t.GetFields(Declared).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField), true))
                        && !f.IsInitOnly && !f.IsLiteral && !f.IsDefined(typeof(NonSerializedAttribute), false)));
                serializedFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        /// <summary>What Instantiate copies: the serialized fields of project types, every field of the stand-ins'.</summary>
        static FieldInfo[] CopiedFields(Type type)
        {
            if (!copiedFields.TryGetValue(type, out FieldInfo[] fields))
            {
                var list = new List<FieldInfo>();
                for (Type t = type; t != null && !IsCore(t); t = t.BaseType)
                    list.AddRange(IsProject(t) ? SerializedFields(t).Where(f => f.DeclaringType == t)
                        : t.GetFields(Declared).Where(f => !f.IsInitOnly && !f.IsLiteral));
                copiedFields[type] = fields = list.ToArray();
            }
            return fields;
        }

        /// <summary>On a scene object, fills the null serialized fields of a project component: a component from
        /// an ancestor (or self) that has the project type, else the child scene object named after the field (made
        /// when the scene does not list it); blank assets; arrays from the child named after the field (else one
        /// blank asset, or empty); empty lists and strings; new [Serializable] project objects.</summary>
        static void Fill(Component c)
        {
            if (c.filled)
                return;
            c.filled = true;
            if (!(c is MonoBehaviour) || c.go == null || !c.go.isSceneObject)
                return;
            foreach (FieldInfo f in SerializedFields(c.GetType()))
            {
                if (!IsProject(f.DeclaringType))
                    continue;
                if (f.GetValue(c) is Array a && typeof(Object).IsAssignableFrom(a.GetType().GetElementType()))
                {
                    // A scene's list of references holds one object in each of its slots.
                    for (int i = 0; i < a.Length; i++)
                        if (a.GetValue(i) == null)
                            a.SetValue(Supply(c.go, f.Name + i, a.GetType().GetElementType()), i);
                }
                // A dictionary copied with its object (Instantiate) supplies from its copy's scene.
                if (f.GetValue(c) is ISceneDictionary copied)
                    copied.SupplyFrom((key, valueType) => Supply(c.go, key, valueType));
                if (f.GetValue(c) != null)
                    continue;
                object v = Supply(c.go, f.Name, f.FieldType);
                if (v != null)
                    f.SetValue(c, v);
            }
        }

        static object Supply(GameObject go, string name, Type t)
        {
            // A reference named after the object itself or an ancestor (lobbyCanvas on LobbyCanvas) is that object; a
            // clone goes by its original's name (a seat's playerArea on "playerArea(Clone)").
            if (t == typeof(GameObject) || typeof(Transform).IsAssignableFrom(t))
                for (Transform a = go.transform; a != null; a = a.parent)
                    if (string.Equals(a.name.Replace("(Clone)", ""), name, StringComparison.OrdinalIgnoreCase) && t.IsInstanceOfType(t == typeof(GameObject) ? a.gameObject : a))
                        return t == typeof(GameObject) ? a.gameObject : a;
            // A new child named after the field, its own (a scene-listed object of that name is shared, below).
            GameObject Child()
            {
                GameObject made = NewSceneObject(name, go.transform);
                made.supplied = true;
                return made;
            }
            // An object that the scene lists by the field's name, under this object or an ancestor, is the one referenced.
            GameObject named = null;
            for (Transform up = go.transform; up != null && named == null; up = up.parent)
                named = up.children.Select(k => k.go).FirstOrDefault(k => k.name == name && !k.destroyed && !k.supplied);
            if (named != null && (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface))
                return t == typeof(GameObject) ? named : typeof(Transform).IsAssignableFrom(t) ? named.transform : named.GetComponent(t);
            if (t == typeof(GameObject))
                return Child();
            if (typeof(Component).IsAssignableFrom(t))
            {
                t = GameObject.Concrete(t);
                if (IsProject(t))
                {
                    Component found = go.GetComponentInParent(t, false);
                    if (found != null)
                        return found;
                }
                if (t.IsAbstract || t.IsInterface)
                    return null;
                GameObject child = Child();
                return typeof(Transform).IsAssignableFrom(t) ? child.transform : child.GetComponent(t);
            }
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null)
                    return null;
                var asset = (Object)Activator.CreateInstance(t);
                asset.name = name;
                return asset;
            }
            if (t == typeof(string))
                return "";
            if (t.IsArray)
            {
                Type e = t.GetElementType();
                bool component = typeof(Component).IsAssignableFrom(e);
                bool asset = typeof(Object).IsAssignableFrom(e) && !component && e != typeof(GameObject);
                // A scene's list (digit boxes, animation frames) as the child named after the field holds it: the
                // components under it, or a blank asset per object under it. Without that child an asset list holds
                // one blank asset (a scene's asset lists hold at least one), any other list none.
                Transform holder = component || asset ? go.transform.children.FirstOrDefault(c => c.go.name == name && !c.go.supplied) : null;
                object[] items = holder == null ? (asset ? new[] { Supply(go, name, e) } : new object[0])
                    : component ? holder.go.Tree(true).SelectMany(o => o.components.Where(e.IsInstanceOfType)).ToArray<object>()
                    : holder.children.Select(c => Supply(c.go, c.go.name, e)).ToArray();
                if (!IsSerializable(e))
                    return null;
                var array = Array.CreateInstance(e, items.Length);
                Array.Copy(items, array, items.Length);
                return array;
            }
            if (IsList(t))
                return IsSerializable(t.GetGenericArguments()[0]) ? Activator.CreateInstance(t) : null;
            if (t.IsClass && !t.IsAbstract && IsProject(t) && Marked(t) && !typeof(Delegate).IsAssignableFrom(t))
            {
                object made = New(t);
                if (made is ISceneDictionary dictionary)
                    dictionary.SupplyFrom((key, valueType) => Supply(go, key, valueType));
                return made;
            }
            return null;
        }

        /// <summary>Instantiate: copies the tree of original's GameObject (each component re-created, its fields
        /// copied, references into the tree pointed at the copies), then the copies wake if active.</summary>
        internal static T Clone<T>(T original, Transform parent, Action<Transform> place = null) where T : Object
        {
            if (original is null)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.Copy();
                copy.name = original.name + "(Clone)";
                return (T)copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component from, Component to)>();
            GameObject root = CopyTree(source, map, pairs);
            root.name = source.name + "(Clone)";
            if (parent != null)
                Link(root, parent);
            else
                root.transform.position = source.transform.position;
            place?.Invoke(root.transform);
            foreach ((Component from, Component to) in pairs)
                CopyFields(from, to, map, 0);
            foreach ((Component _, Component to) in pairs)
            {
                if (building)
                    Queue(to);
                else
                    Fill(to);
            }
            if (!building)
                foreach ((Component _, Component to) in pairs)
                    if (!to.destroyed && to.go.activeInHierarchy)
                        Wake(to);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(source.name, source.transform.GetType()) { isSceneObject = source.isSceneObject, layer = source.layer };
            go.SetActiveRaw(source.activeSelf);
            go.transform.CopyFrom(source.transform);
            map[source] = go;
            map[source.transform] = go.transform;
            foreach (Component c in source.components.Skip(1))
            {
                var copy = (Component)New(c.GetType());
                Attach(go, copy);
                if (c is Behaviour b)
                    ((Behaviour)copy).isEnabled = b.isEnabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in source.transform.children)
                Link(CopyTree(child.go, map, pairs), go.transform);
            return go;
        }

        /// <summary>Parents without messages: the copies are not awake yet.</summary>
        static void Link(GameObject go, Transform parent)
        {
            roots.Remove(go);
            go.transform.parentTransform = parent;
            parent.children.Add(go.transform);
        }

        static void CopyFields(object from, object to, Dictionary<Object, Object> map, int depth)
        {
            foreach (FieldInfo f in from is Component ? CopiedFields(from.GetType()) : SerializedFields(from.GetType()))
                if (TryCopy(f.GetValue(from), f.FieldType, map, depth, out object copy))
                    f.SetValue(to, copy);
        }

        /// <summary>The copy of a field's value; false where Unity would not copy it (the clone keeps its own).</summary>
        static bool TryCopy(object v, Type type, Dictionary<Object, Object> map, int depth, out object copy)
        {
            copy = v;
            switch (v)
            {
                case null:
                    return type == typeof(string) || typeof(Object).IsAssignableFrom(type) || type.IsArray || IsList(type)
                        || type.IsClass && Marked(type) && !typeof(Delegate).IsAssignableFrom(type);
                case Object o:
                    if (map.TryGetValue(o, out Object mapped))
                        copy = mapped;
                    return map.ContainsKey(o) || !(o is Component c && c.go == null);
                case string _:
                    return true;
                case Delegate _:
                    return false;
                case Array a when a.Rank == 1:
                    Type element = a.GetType().GetElementType();
                    var array = Array.CreateInstance(element, a.Length);
                    for (int i = 0; i < a.Length; i++)
                        array.SetValue(TryCopy(a.GetValue(i), element, map, depth + 1, out object e) ? e : a.GetValue(i), i);
                    copy = array;
                    return true;
                case IDictionary dictionary when v is ISceneDictionary:
                    // The entries, as Unity serializes them in lists: references into the tree pointed at the copies.
                    var newDictionary = (IDictionary)New(v.GetType());
                    foreach (DictionaryEntry entry in dictionary)
                        newDictionary[entry.Key] = TryCopy(entry.Value, typeof(object), map, depth + 1, out object e) ? e : entry.Value;
                    copy = newDictionary;
                    return true;
                case IList list when IsList(v.GetType()):
                    Type item = v.GetType().GetGenericArguments()[0];
                    var newList = (IList)Activator.CreateInstance(v.GetType());
                    foreach (object x in list)
                        newList.Add(TryCopy(x, item, map, depth + 1, out object e) ? e : x);
                    copy = newList;
                    return true;
            }
            Type t = v.GetType();
            if (t.IsValueType)
                return true;
            if (!Marked(t) || depth > 8)
                return false;
            copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return true;
        }
    }
}
