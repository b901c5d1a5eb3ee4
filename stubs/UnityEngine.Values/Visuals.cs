// Stand-in for UnityEngine's visual and audio types and the inspector attributes (Unity is not here): they hold the
// values set on them and draw, play or animate nothing. Camera.main is a camera kept across scenes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera mainCamera;

        // A camera on a "Main Camera" object at (0, 0, -10), made on first use and again after it was destroyed.
        public static Camera main
        {
            get
            {
                if (mainCamera == null)
                {
                    GameObject cameraObject = new GameObject("Main Camera");
                    cameraObject.transform.position = new Vector3(0, 0, -10);
                    Object.DontDestroyOnLoad(cameraObject);
                    mainCamera = cameraObject.AddComponent<Camera>();
                }
                return mainCamera;
            }
        }

        public float orthographicSize { get; set; } = 5;

        // Screen and world are one space here.
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public class RuntimeAnimatorController : Object { }

    /// <summary>Animates nothing, but sends the clip events of a trigger: the clip assets are not here, so the start
    /// registers, per trigger, the events its clip sends (seconds after the trigger, method, string argument), and
    /// SetTrigger sends each when due, while the animator is enabled, to every MonoBehaviour of its object that has the
    /// method (as Unity's animation events do). A trigger set again while its clip still plays does not restart it (the
    /// state it leads to is already playing).</summary>
    public class Animator : Behaviour
    {
        static readonly Dictionary<string, (float at, string method, string arg)[]> clips = new Dictionary<string, (float, string, string)[]>();
        readonly List<(double at, string method, string arg, string trigger)> due = new List<(double, string, string, string)>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static void RegisterClipEvents(string trigger, params (float at, string method, string arg)[] events) => clips[trigger] = events;

        public void SetTrigger(string name)
        {
            if (clips.TryGetValue(name, out var events) && !due.Any(e => e.trigger == name))
                foreach (var e in events)
                    due.Add((Engine.now + e.at, e.method, e.arg, name));
        }

        void Update()
        {
            foreach (var e in due.Where(e => Engine.now >= e.at).ToList())
            {
                due.Remove(e);
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToList())
                    Engine.SendMessageTo(mb, e.method, e.arg);
            }
        }
    }

    public class AudioClip : Object
    {
        public float length { get { return 0; } }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float time { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; time = 0; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public class Sprite : Object { }

    public enum FontStyle
    {
        Normal,
        Bold,
        Italic,
        BoldAndItalic,
    }

    public class Material : Object
    {
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Color color { get; set; } = Color.white;
        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        Material ownMaterial;

        public bool enabled { get; set; } = true;
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get; set; }

        // The renderer's own material, made on first use.
        public Material material
        {
            get { return ownMaterial ?? (ownMaterial = new Material()); }
            set { ownMaterial = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public struct Ray { }

    public struct RaycastHit { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }
}
