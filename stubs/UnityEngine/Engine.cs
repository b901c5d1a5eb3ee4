// Stand-in for Unity's player loop (Unity is not here): the frame loop that the start and the tests drive, game time,
// a SynchronizationContext on the loop's thread, scenes built by registered builders; plus Time, WaitForSeconds,
// Coroutine and UnityEngine.SceneManagement.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;

namespace UnityEngine
{
    public static partial class Engine
    {
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly LoopContext context = new LoopContext();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static string pendingScene;
        static double lastReal;
        internal static double now, delta;
        internal static long frame;
        internal static Thread loopThread;
        internal static string ActiveScene = "";

        /// <summary>Game time runs at real time times this (a test sets 10 to pass a WaitForSeconds(3) in 0.3 s).</summary>
        public static float TimeScale = 1f;

        /// <summary>Set by Application.Quit(); Run() returns then.</summary>
        public static bool QuitRequested { get; private set; }

        /// <summary>What engine messages, coroutines and posted callbacks threw (each also printed).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static void RequestQuit() => QuitRequested = true;

        public static void RegisterScene(string name, Action build)
        {
            EnsureContext();
            scenes[name] = build;
        }

        /// <summary>SceneManager.LoadScene(name) and one frame (which builds it).</summary>
        public static void LoadFirstScene(string name)
        {
            LoadScene(name);
            Frame();
        }

        internal static void LoadScene(string name) => pendingScene = name;

        /// <summary>A root (or child of parent) object of the scene: a RectTransform, isSceneObject set.</summary>
        public static GameObject NewSceneObject(string name, Transform parent = null)
        {
            var go = new GameObject(name, typeof(RectTransform)) { isSceneObject = true };
            if (parent != null)
                go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>One frame: time, Start, posted callbacks, Update, coroutines, Invoke timers, LateUpdate, then the
        /// destroy queue and a pending scene load.</summary>
        public static void Frame()
        {
            EnsureContext();
            frame++;
            double real = clock.Elapsed.TotalSeconds;
            delta = Math.Min(real - lastReal, 1.0 / 3.0) * TimeScale;
            lastReal = real;
            now += delta;
            Behaviour[] list = behaviours.ToArray();
            foreach (Behaviour b in list)
            {
                if (!b.destroyed && b.enableSent && !b.started)
                {
                    b.started = true;
                    Call(b, M(b).Start);
                }
            }
            // As in Unity, what the network and async code posted runs in the update phase, after the Starts.
            context.Drain();
            foreach (Behaviour b in list)
                if (!b.destroyed && b.started && b.enableSent)
                    Call(b, M(b).Update);
            StepCoroutines();
            RunInvokes();
            foreach (Behaviour b in list)
                if (!b.destroyed && b.started && b.enableSent)
                    Call(b, M(b).LateUpdate);
            DestroyDue();
            behaviours.RemoveAll(b => b.destroyed);
            if (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                BuildScene(name);
            }
        }

        /// <summary>Runs frames until condition holds (true) or timeoutSeconds of real time pass (false).</summary>
        public static bool RunUntil(Func<bool> condition, double timeoutSeconds = 10)
        {
            EnsureContext();
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                if (watch.Elapsed.TotalSeconds >= timeoutSeconds)
                    return false;
                Frame();
                context.Idle();
            }
            return true;
        }

        /// <summary>Runs frames for this many real seconds.</summary>
        public static void RunFor(double seconds)
        {
            var watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                Frame();
                context.Idle();
            }
        }

        /// <summary>Runs frames until Application.Quit(), then sends OnApplicationQuit.</summary>
        public static void Run()
        {
            while (!QuitRequested)
            {
                Frame();
                context.Idle();
            }
            SendApplicationQuit();
        }

        public static void SendApplicationQuit()
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.awake)
                    Call(b, M(b).OnApplicationQuit);
        }

        public static void SendApplicationPause(bool paused)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (!b.destroyed && b.awake)
                    Call(b, M(b).OnApplicationPause, paused);
        }

        /// <summary>Destroys every object, drops queues, errors and timers, restarts time, reloads PlayerPrefs;
        /// the registered scenes stay.</summary>
        public static void Reset()
        {
            EnsureContext();
            building = false;
            pending.Clear();
            foreach (GameObject root in roots.ToArray())
                DestroyObject(root);
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            context.Clear();
            pendingScene = null;
            ActiveScene = "";
            QuitRequested = false;
            TimeScale = 1f;
            now = delta = 0;
            frame = 0;
            Input.Clear();
            lastReal = clock.Elapsed.TotalSeconds;
            PlayerPrefs.ReloadFromDisk();
            Errors.Clear();
        }

        static void BuildScene(string name)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered (Engine.RegisterScene).");
                return;
            }
            foreach (GameObject root in roots.ToArray())
                if (!root.dontDestroyOnLoad)
                    DestroyObject(root);
            ActiveScene = name;
            building = true;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Report(e);
            }
            WakePending();
            Debug.Log("Scene loaded: " + name);
        }

        internal static void Report(Exception e)
        {
            Debug.LogException(e);
            Errors.Add(e);
        }

        static void EnsureContext()
        {
            if (SynchronizationContext.Current != context)
                SynchronizationContext.SetSynchronizationContext(context);
            loopThread = Thread.CurrentThread;
        }

        /// <summary>Post queues the callback for the next frame; await continuations come back on the loop thread.</summary>
        sealed class LoopContext : SynchronizationContext
        {
            readonly Queue<(SendOrPostCallback, object)> queue = new Queue<(SendOrPostCallback, object)>();
            readonly AutoResetEvent posted = new AutoResetEvent(false);

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (queue)
                    queue.Enqueue((d, state));
                posted.Set();
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == loopThread)
                {
                    d(state);
                    return;
                }
                using (var done = new ManualResetEventSlim())
                {
                    Post(s => { try { d(s); } finally { done.Set(); } }, state);
                    done.Wait();
                }
            }

            public override SynchronizationContext CreateCopy() => this;

            internal void Drain()
            {
                (SendOrPostCallback, object)[] items;
                lock (queue)
                {
                    items = queue.ToArray();
                    queue.Clear();
                }
                foreach ((SendOrPostCallback d, object state) in items)
                {
                    try
                    {
                        d(state);
                    }
                    catch (Exception e)
                    {
                        Report(e);
                    }
                }
            }

            internal void Idle() => posted.WaitOne(2);

            internal void Clear()
            {
                lock (queue)
                    queue.Clear();
            }
        }
    }

    public static class Time
    {
        /// <summary>Game seconds since the last frame (real time times Engine.TimeScale).</summary>
        public static float deltaTime => (float)Engine.delta;

        public static float time => (float)Engine.now;
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal System.Collections.IEnumerator routine;
        internal object wait;
        internal double until;
        internal long frame;
        internal bool done;

        internal Coroutine()
        {
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame: every root that is not DontDestroyOnLoad goes, the builder runs.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
    }
}
