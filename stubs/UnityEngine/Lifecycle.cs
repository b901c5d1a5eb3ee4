// Stand-in for Unity's object lifecycle (Unity is not here): engine messages by reflection (Awake, OnEnable, Start,
// Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause), coroutines, Invoke timers,
// Destroy at the end of the frame, BroadcastMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Engine
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Component> pending = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeTimer> invokes = new List<InvokeTimer>();
        static readonly List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        static readonly Dictionary<Type, Messages> messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string), MethodInfo[]> named = new Dictionary<(Type, string), MethodInfo[]>();
        static bool building;

        sealed class Messages
        {
            internal MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause;
        }

        sealed class InvokeTimer
        {
            internal MonoBehaviour owner;
            internal string name;
            internal MethodInfo method;
            internal double at, rate;
            internal bool done;
        }

        static Messages M(Component c)
        {
            Type t = c.GetType();
            if (!messages.TryGetValue(t, out Messages m))
            {
                messages[t] = m = new Messages
                {
                    Awake = Method(t, "Awake"), OnEnable = Method(t, "OnEnable"), Start = Method(t, "Start"),
                    Update = Method(t, "Update"), LateUpdate = Method(t, "LateUpdate"), OnDisable = Method(t, "OnDisable"),
                    OnDestroy = Method(t, "OnDestroy"), OnApplicationQuit = Method(t, "OnApplicationQuit"),
                    OnApplicationPause = Method(t, "OnApplicationPause", typeof(bool)),
                };
            }
            return m;
        }

        static MethodInfo Method(Type t, string name, params Type[] args)
        {
            for (; t != null && t != typeof(Object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, Declared, null, args, null);
                if (m != null)
                    return m;
            }
            return null;
        }

        static void Call(Component c, MethodInfo m, params object[] args)
        {
            if (m == null)
                return;
            try
            {
                m.Invoke(c, BindingFlags.DoNotWrapExceptions, null, args, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static object New(Type t)
        {
            try
            {
                return Activator.CreateInstance(t, true);
            }
            catch (MissingMethodException)
            {
                object o = RuntimeHelpers.GetUninitializedObject(t);
                if (o is Behaviour b)
                    b.isEnabled = true;
                return o;
            }
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.go = go;
            go.components.Add(c);
            if (c is Behaviour b)
                behaviours.Add(b);
        }

        /// <summary>A component was added: its serialized fields are filled (on a scene object) and it wakes if
        /// the object is active; while a scene builds, both wait until the builder returns.</summary>
        internal static void Added(Component c)
        {
            if (building)
            {
                Queue(c);
                return;
            }
            Fill(c);
            if (c.go.activeInHierarchy)
                Wake(c);
        }

        static void Queue(Component c)
        {
            if (!c.queued)
            {
                c.queued = true;
                pending.Add(c);
            }
        }

        static void WakePending()
        {
            building = true;
            for (int i = 0; i < pending.Count; i++)
                Fill(pending[i]);
            building = false;
            Component[] list = pending.ToArray();
            pending.Clear();
            foreach (Component c in list)
            {
                c.queued = false;
                if (!c.destroyed && c.go.activeInHierarchy)
                    Wake(c);
            }
        }

        static void Wake(Component c)
        {
            if (c.awake || c.destroyed)
                return;
            if (building)
            {
                Queue(c);
                return;
            }
            Fill(c);
            c.awake = true;
            if (c is Behaviour b)
            {
                Call(b, M(b).Awake);
                if (b.isEnabled && !b.destroyed && b.go.activeInHierarchy)
                    SetEnableState(b, true);
            }
        }

        internal static void SetEnableState(Behaviour b, bool on)
        {
            if (b.enableSent == on)
                return;
            b.enableSent = on;
            Call(b, on ? M(b).OnEnable : M(b).OnDisable);
        }

        /// <summary>go's activeInHierarchy became nowActive: wake or enable, or disable (and stop coroutines), on it
        /// and the children that follow it.</summary>
        internal static void ActiveChanged(GameObject go, bool nowActive)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c.destroyed || go.activeInHierarchy != nowActive)
                    continue;
                if (nowActive)
                {
                    if (!c.awake)
                        Wake(c);
                    else if (c is Behaviour b && b.isEnabled)
                        SetEnableState(b, true);
                }
                else
                {
                    if (c is Behaviour b)
                        SetEnableState(b, false);
                    if (c is MonoBehaviour mb)
                        StopCoroutines(mb);
                }
            }
            foreach (Transform t in go.transform.children.ToArray())
                if (t.go.activeSelf && !t.go.destroyed && t.go.activeInHierarchy == nowActive)
                    ActiveChanged(t.go, nowActive);
        }

        /// <summary>Calls mb's method of that name (with the argument if it takes one); false when it has none.</summary>
        internal static bool SendMessageTo(MonoBehaviour mb, string name, object arg)
        {
            Type type = mb.GetType();
            if (!named.TryGetValue((type, name), out MethodInfo[] found))
            {
                var list = new List<MethodInfo>();
                for (Type t = type; t != null && t != typeof(Object); t = t.BaseType)
                    list.AddRange(t.GetMethods(Declared).Where(m => m.Name == name && m.GetParameters().Length <= 1));
                named[(type, name)] = found = list.ToArray();
            }
            MethodInfo withArg = found.FirstOrDefault(m => m.GetParameters().Length == 1
                && (arg == null ? !m.GetParameters()[0].ParameterType.IsValueType : m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)));
            MethodInfo without = found.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (arg != null && withArg != null || without == null && withArg != null)
                Call(mb, withArg, arg);
            else if (without != null)
                Call(mb, without);
            else
                return false;
            return true;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
                return null;
            if (owner.go == null || owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Step(co);
            return co;
        }

        static void Step(Coroutine co)
        {
            co.frame = frame;
            object current;
            try
            {
                if (!co.routine.MoveNext())
                {
                    co.done = true;
                    return;
                }
                current = co.routine.Current;
            }
            catch (Exception e)
            {
                co.done = true;
                Report(e);
                return;
            }
            co.wait = current;
            if (current is WaitForSeconds w)
                co.until = now + w.seconds;
            else if (current is IEnumerator nested && !co.done)
                co.wait = StartCoroutine(co.owner, nested);
        }

        static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done || co.frame >= frame)
                    continue;
                // Any yielded value other than a WaitForSeconds or a Coroutine lets the routine go
                // on at the next frame's coroutine step. In Unity, a WaitForEndOfFrame resumes at
                // the end of the frame in which it was yielded, and an AsyncOperation waits until
                // it completes.
                bool ready = co.wait is WaitForSeconds ? now >= co.until : co.wait is Coroutine inner ? inner.done : true;
                if (ready)
                    Step(co);
            }
            coroutines.RemoveAll(co => co.done);
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co, IEnumerator routine)
        {
            if (co != null)
                co.done = true;
            if (routine != null)
                foreach (Coroutine c in coroutines)
                    if (c.owner == owner && ReferenceEquals(c.routine, routine))
                        c.done = true;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, owner))
                    c.done = true;
        }

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            MethodInfo m = Method(owner.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeTimer { owner = owner, name = name, method = m, at = now + time, rate = rate });
        }

        static void RunInvokes()
        {
            foreach (InvokeTimer t in invokes.ToArray())
            {
                if (t.done || t.owner.destroyed)
                    t.done = true;
                else if (now >= t.at)
                {
                    if (t.rate < 0)
                        t.done = true;
                    else
                        t.at += Math.Max(t.rate, 0.001);
                    Call(t.owner, t.method);
                }
            }
            invokes.RemoveAll(t => t.done);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            foreach (InvokeTimer t in invokes)
                if (ReferenceEquals(t.owner, owner) && (name == null || t.name == name))
                    t.done = true;
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name) =>
            invokes.Any(t => !t.done && ReferenceEquals(t.owner, owner) && t.name == name);

        internal static void QueueDestroy(Object obj, float t)
        {
            if (obj != null)
                destroyQueue.Add((obj, now + t));
        }

        static void DestroyDue()
        {
            for (int round = 0; round < 100 && destroyQueue.Any(d => d.at <= now); round++)
            {
                var due = destroyQueue.Where(d => d.at <= now).ToList();
                destroyQueue.RemoveAll(d => d.at <= now);
                foreach ((Object obj, double _) in due)
                {
                    if (obj is GameObject go)
                        DestroyObject(go);
                    else if (obj is Transform)
                        Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    else if (obj is Component c)
                        DestroyComponent(c);
                    else
                        obj.destroyed = true;
                }
            }
        }

        static void DestroyObject(GameObject go)
        {
            if (go.destroyed)
                return;
            if (go.activeInHierarchy)
            {
                go.SetActiveRaw(false);
                ActiveChanged(go, false);
            }
            Kill(go);
            Transform t = go.transform;
            if (t.parentTransform != null)
                t.parentTransform.children.Remove(t);
            else
                roots.Remove(go);
            t.parentTransform = null;
        }

        static void Kill(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray())
                Kill(child.go);
            foreach (Component c in go.components.ToArray())
                if (c is Behaviour b && b.awake && !b.destroyed)
                    Call(b, M(b).OnDestroy);
            foreach (Component c in go.components)
                Unlink(c);
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
                return;
            if (c is Behaviour b)
            {
                SetEnableState(b, false);
                if (b.awake)
                    Call(b, M(b).OnDestroy);
            }
            Unlink(c);
            c.go?.components.Remove(c);
        }

        static void Unlink(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour mb)
            {
                StopCoroutines(mb);
                CancelInvoke(mb, null);
            }
        }
    }
}
