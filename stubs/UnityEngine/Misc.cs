// Stand-ins for the rest of UnityEngine that the scripts touch: time, logging, input, camera, cursor,
// OnGUI buttons, lights, sounds, animator, renderers, particles, layers, events and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>
        /// This is a fixed step on every frame, whereas Unity's deltaTime varies from frame to
        /// frame.
        /// </summary>
        public const float deltaTime = 0.02f;
        internal static int frameCount;
        public static float time => frameCount * deltaTime;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.WriteLine(message);
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public enum KeyCode
    {
        None, A, D, E, H, K, M, O, S, W, F1, Space, LeftShift, Mouse0, Mouse1, Mouse2
    }

    // The keyboard and mouse; the host sets keys and one-frame mouse axes.
    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        public static bool GetMouseButtonDown(int button) => GetKeyDown(KeyCode.Mouse0 + button);

        public static float GetAxisRaw(string axis) => axis switch
        {
            "Horizontal" => (GetKey(KeyCode.D) ? 1 : 0) - (GetKey(KeyCode.A) ? 1 : 0),
            "Vertical" => (GetKey(KeyCode.W) ? 1 : 0) - (GetKey(KeyCode.S) ? 1 : 0),
            _ => axes.GetValueOrDefault(axis),
        };

        /// <summary>
        /// No smoothing is applied here, unlike Unity, where GetAxis eases keyboard axes toward
        /// their target.
        /// </summary>
        public static float GetAxis(string axis) => GetAxisRaw(axis);

        public static void SetKey(KeyCode key, bool pressed)
        {
            if (pressed ? held.Add(key) : held.Remove(key))
            {
                (pressed ? down : up).Add(key);
            }
        }

        public static void SetAxis(string axis, float value) => axes[axis] = value;

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            axes.Clear();
        }
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
    }

    public static class Application
    {
        public static bool isBatchMode;
    }

    // Immediate-mode buttons: Button(label) is true in the OnGUI call after the host clicked that label.
    public static class GUILayout
    {
        internal static readonly List<string> labels = new List<string>();
        internal static string click;

        public static IReadOnlyList<string> Labels => labels.ToList();

        public static void Click(string label) => click = label;

        public static bool Button(string label)
        {
            labels.Add(label);
            return click == label;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.All<Camera>().FirstOrDefault(c => c.enabled && c.tag == "MainCamera");
    }

    public class Light : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Animator : Behaviour
    {
        public List<int> Triggers { get; } = new List<int>();
        /// <summary>
        /// string.GetHashCode can differ between .NET runs, unlike Unity's hash, which stays the
        /// same for a given name.
        /// </summary>
        public static int StringToHash(string name) => name.GetHashCode();
        public void SetTrigger(int id) => Triggers.Add(id);
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class Material : Object
    {
    }

    public class Texture2D : Object
    {
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public static class Gizmos
    {
        public static Color color;
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    public struct LayerMask
    {
        // The project's layers, filled by the host.
        public static readonly string[] Names = new string[32];
        public int value;

        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);

        public static int GetMask(params string[] layerNames) => layerNames.Sum(n => 1 << NameToLayer(n));

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }
}

namespace UnityEngine.Events
{
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();
        public void AddListener(Action call) => listeners.Add(call);
        public void Invoke() => listeners.ToList().ForEach(l => l());
    }

    public class UnityEvent<T>
    {
        readonly List<Action<T>> listeners = new List<Action<T>>();
        public void AddListener(Action<T> call) => listeners.Add(call);
        public void Invoke(T arg) => listeners.ToList().ForEach(l => l(arg));
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name;
    }

    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => Engine.pendingScene = sceneBuildIndex;
        /// <summary>
        /// The mode is ignored, so Additive replaces the scene as well, unlike Unity.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadScene(Engine.SceneIndex(sceneName));
        public static Scene GetActiveScene() => new Scene { name = Engine.SceneName(Engine.activeScene) };
    }
}
