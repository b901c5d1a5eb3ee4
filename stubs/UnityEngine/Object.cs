// Stand-in for UnityEngine.Object, GameObject, Component, Behaviour and MonoBehaviour (Unity is not here):
// names, destroyed objects equal to null, active flags, component lookups (with the scene-object supply), messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// A destroyed object's GetInstanceID still returns its id here, and each Copy gets a fresh id
    /// from a counter shared by all objects.
    /// </summary>
    public class Object
    {
        static int nextId;
        int id = ++nextId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => id;

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.id = ++nextId;
            return copy;
        }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = IsNull(a), bNull = IsNull(b);
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsNull(o);

        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Clone(original, null, t => { t.position = position; t.rotation = rotation; });

        /// <summary>Destroyed at the end of the frame (or after t seconds of game time).</summary>
        public static void Destroy(Object obj, float t = 0f) => Engine.QueueDestroy(obj, t);

        /// <summary>The object's root survives SceneManager.LoadScene.</summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null)
                go.transform.root.gameObject.dontDestroyOnLoad = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;
        internal bool dontDestroyOnLoad;

        /// <summary>Set on the objects of a scene (Engine.NewSceneObject), what lookups create and their clones:
        /// a lookup that finds nothing supplies what was asked, as the scene would have held it.</summary>
        public bool isSceneObject;

        /// <summary>Made for one serialized field (not listed by the scene): a field of the same name elsewhere gets its own.</summary>
        internal bool supplied;

        /// <summary>Set on a prefab that a scene references (the start builds it): it is not in the scene, so it
        /// and its children count as inactive, their components stay asleep and lookups through the scene skip
        /// it; its clones are in the scene.</summary>
        public bool isPrefab;

        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, typeof(Transform)) { }

        internal GameObject(string name, Type transformType)
        {
            this.name = name;
            var t = (Transform)Activator.CreateInstance(transformType);
            t.go = this;
            t.awake = true;
            components.Add(t);
            Engine.roots.Add(this);
        }

        public Transform transform => (Transform)components[0];

        public GameObject gameObject => this;

        public bool activeSelf => active;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                    if (!t.go.active || t.go.isPrefab)
                        return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            bool was = activeInHierarchy;
            active = value;
            if (activeInHierarchy != was)
                Engine.ActiveChanged(this, !was);
        }

        internal void SetActiveRaw(bool value) => active = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
                return type.IsInstanceOfType(transform) ? transform : null;
            var c = (Component)Engine.New(type);
            Engine.Attach(this, c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        /// <summary>
        /// When nothing is found on a scene object, this stub adds the asked component and returns
        /// it, unlike Unity, which returns null and never adds one.
        /// </summary>
        public Component GetComponent(Type type) => Find(type) ?? Supply(type, this);

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);

        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            // On a scene object this stub searches inactive children too, and when that also fails
            // it creates a new child object holding the component. Unity skips inactive children
            // unless includeInactive is true, and returns null when nothing is found.
            Component found = InChildren(type, includeInactive) ?? (isSceneObject ? InChildren(type, true) : null);
            if (found != null || !CanSupply(type, this))
                return found;
            return Engine.NewSceneObject(type.Name, transform).AddComponent(Concrete(type));
        }

        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));

        internal Component GetComponentInParent(Type type, bool supply = true)
        {
            // On a scene object this stub falls back to inactive parents and then adds the
            // component to this object, unlike Unity, which returns null.
            Component found = InParent(type, false) ?? (isSceneObject ? InParent(type, true) : null);
            return found ?? (supply ? Supply(type, this) : null);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            foreach (GameObject go in Tree(includeInactive))
                list.AddRange(go.components.OfType<T>());
            return list.ToArray();
        }

        /// <summary>Calls the method on every MonoBehaviour of this object and its active children.</summary>
        public void BroadcastMessage(string methodName, object parameter = null)
        {
            bool received = false;
            foreach (GameObject go in Tree(false).ToList())
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                    received |= Engine.SendMessageTo(mb, methodName, parameter);
            if (!received)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        /// <summary>An active object by name, or by a path "a/b" (a leading '/' anchors it at a root).</summary>
        public static GameObject Find(string name)
        {
            string[] path = name.TrimStart('/').Split('/');
            foreach (GameObject root in Engine.roots.ToList())
                foreach (GameObject go in root.Tree(false))
                    if (go.name == path[path.Length - 1] && PathMatches(go, path, name.StartsWith("/")))
                        return go;
            return null;
        }

        static bool PathMatches(GameObject go, string[] path, bool fromRoot)
        {
            Transform t = go.transform;
            for (int i = path.Length - 1; i >= 0; i--, t = t.parent)
                if (t == null || t.go.name != path[i])
                    return false;
            return !fromRoot || t == null;
        }

        /// <summary>
        /// Only the components held by this one object are searched, with no fallback.
        /// </summary>
        internal Component Find(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        /// <summary>This object and its descendants, depth first (only active ones unless includeInactive).</summary>
        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
                yield break;
            var stack = new Stack<GameObject>();
            stack.Push(this);
            while (stack.Count > 0)
            {
                GameObject go = stack.Pop();
                yield return go;
                List<Transform> kids = go.transform.children;
                for (int i = kids.Count - 1; i >= 0; i--)
                    if ((includeInactive || kids[i].go.active) && !kids[i].go.isPrefab)
                        stack.Push(kids[i].go);
            }
        }

        Component InChildren(Type type, bool includeInactive)
        {
            foreach (GameObject go in Tree(includeInactive))
            {
                Component c = go.Find(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        Component InParent(Type type, bool includeInactive)
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (!includeInactive && !t.go.activeInHierarchy)
                    continue;
                Component c = t.go.Find(type);
                if (c != null)
                    return c;
            }
            return null;
        }

        static bool CanSupply(Type type, GameObject go) => go.isSceneObject && typeof(Component).IsAssignableFrom(type)
            && !Concrete(type).IsAbstract && !type.IsInterface && !typeof(Transform).IsAssignableFrom(type);

        static Component Supply(Type type, GameObject go) => CanSupply(type, go) ? go.AddComponent(Concrete(type)) : null;

        /// <summary>The kind a canvas holds for an abstract type that a scene is asked for (TMP_Text: TextMeshProUGUI).</summary>
        internal static Type Concrete(Type type) => type == typeof(TMPro.TMP_Text) ? typeof(TMPro.TextMeshProUGUI) : type;
    }

    public class Component : Object
    {
        internal GameObject go;
        internal bool awake, filled, queued;

        public GameObject gameObject => go;

        public Transform transform => go?.transform;

        public override string name
        {
            get => go != null ? go.name : base.name;
            set { if (go != null) go.name = value; else base.name = value; }
        }

        public T GetComponent<T>() => go != null ? go.GetComponent<T>() : default;

        public Component GetComponent(Type type) => go?.GetComponent(type);

        public T GetComponentInChildren<T>(bool includeInactive = false) => go != null ? go.GetComponentInChildren<T>(includeInactive) : default;

        public Component GetComponentInChildren(Type type, bool includeInactive = false) => go?.GetComponentInChildren(type, includeInactive);

        public T GetComponentInParent<T>() => go != null ? go.GetComponentInParent<T>() : default;

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go != null ? go.GetComponentsInChildren<T>(includeInactive) : new T[0];
    }

    public class Behaviour : Component
    {
        internal bool isEnabled = true, enableSent, started;

        /// <summary>Setting it calls OnEnable/OnDisable when the object is active.</summary>
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value)
                    return;
                isEnabled = value;
                if (awake && go != null && go.activeInHierarchy)
                    Engine.SetEnableState(this, value);
            }
        }

        public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the first step now, the rest in the frames that follow.</summary>
        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutine(this, routine, null);

        public void StopCoroutine(IEnumerator routine) => Engine.StopCoroutine(this, null, routine);

        public void StopAllCoroutines() => Engine.StopCoroutines(this);

        public void Invoke(string methodName, float time) => Engine.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Engine.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Engine.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);

        public bool IsInvoking(string methodName) => Engine.IsInvoking(this, methodName);
    }
}
