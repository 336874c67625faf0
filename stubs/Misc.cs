// Stand-in for the Unity engine: time, input, the log, the camera, animation, audio and the assets
// the scripts touch. These hold their state and draw or play nothing; a sound that a device would
// play is printed as one line.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStub;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawLine(Vector3 from, Vector3 to) { }
    }

    public enum KeyCode { None, Return, Space, A, D, S, W, UpArrow, DownArrow, RightArrow, LeftArrow, Mouse0 }

    /// <summary>Legacy input, fed by UnityStub.Engine.Press, Release and SetMouse.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new(), pending = new(), down = new();
        internal static float mouseX, mouseY;
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetMouseButtonDown(int button) => down.Contains(KeyCode.Mouse0 + button);
        /// <summary>
        /// Returns raw -1, 0 or 1 from A/D and W/S only, unlike Unity's default axes, which also
        /// read the arrow keys and ease toward the value over a few frames.
        /// </summary>
        public static float GetAxis(string axisName) => axisName switch
        {
            "Horizontal" => (GetKey(KeyCode.D) ? 1f : 0f) - (GetKey(KeyCode.A) ? 1f : 0f),
            "Vertical" => (GetKey(KeyCode.W) ? 1f : 0f) - (GetKey(KeyCode.S) ? 1f : 0f),
            "Mouse X" => mouseX,
            "Mouse Y" => mouseY,
            _ => throw new ArgumentException("Input Axis " + axisName + " is not setup."),
        };
    }

    public enum CursorLockMode { None, Locked, Confined }
    public static class Cursor
    {
        public static CursorLockMode lockState { get; set; }
        public static bool visible { get; set; } = true;
    }

    public static class Application
    {
        public static void Quit() => Engine.QuitRequested = true;
        public static bool CanStreamedLevelBeLoaded(string levelName) => Engine.sceneNames.Contains(levelName);
    }

    public static class Resources
    {
        /// <summary>
        /// Always null in this stub, unlike Unity, which loads the asset at that path from a
        /// Resources folder.
        /// </summary>
        public static T Load<T>(string path) where T : Object => null;
        /// <summary>A blank placeholder named after the built-in resource.</summary>
        public static T GetBuiltinResource<T>(string path) where T : Object
        {
            var asset = (T)Activator.CreateInstance(typeof(T), true);
            asset.name = path;
            return asset;
        }
    }

    public class Camera : Behaviour
    {
        public static Camera main => Engine.Live<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>A 60 degree vertical field of view on a 16:9 screen.</summary>
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = p.z * MathF.Tan(30f * Mathf.Deg2Rad);
            return new Vector3(0.5f + 0.5f * p.x / (h * 16f / 9f), 0.5f + 0.5f * p.y / h, p.z);
        }
    }

    public class AnimationClip : Object { }
    public struct AnimatorStateInfo { }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }

    public class RuntimeAnimatorController : Object
    {
        readonly AnimationClip[] clips;
        /// <summary>In Unity a controller is made in the editor; here it is made from its clips.</summary>
        public RuntimeAnimatorController(params AnimationClip[] clips) => this.clips = clips;
        public virtual AnimationClip[] animationClips => clips;
    }

    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        readonly RuntimeAnimatorController controller;
        readonly Dictionary<AnimationClip, AnimationClip> overrides = new();
        public AnimatorOverrideController(RuntimeAnimatorController controller) => this.controller = controller;
        public override AnimationClip[] animationClips => controller.animationClips;
        public AnimationClip this[AnimationClip original]
        {
            get => overrides.TryGetValue(original, out var clip) ? clip : original;
            set => overrides[original] = value;
        }
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        public bool applyRootMotion;
        public AnimatorUpdateMode updateMode;
        public AnimatorCullingMode cullingMode;
        [NonSerialized] Dictionary<string, bool> parameters;
        Dictionary<string, bool> Parameters => parameters ??= new();
        public void SetBool(string name, bool value) => Parameters[name] = value;
        /// <summary>
        /// Nothing here resets the trigger once a state uses it, unlike Unity, where a transition
        /// that fires on it clears it.
        /// </summary>
        public void SetTrigger(string name) => Parameters[name] = true;
        public bool GetBool(string name) => Parameters.TryGetValue(name, out var v) && v;
    }

    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Legacy animation: only whether it plays.</summary>
    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        AudioClip current;
        public float volume = 1f, pitch = 1f, spatialBlend;
        public bool loop, playOnAwake = true;
        public bool isPlaying { get; private set; }
        /// <summary>As in Unity, a new clip stops what was playing.</summary>
        public AudioClip clip { get => current; set { if (value != current) isPlaying = false; current = value; } }

        string Where => spatialBlend > 0f ? "at " + transform.position : "2D";
        public void Play() { isPlaying = clip != null; Engine.Sound(clip, volume, pitch, Where); }
        public void Stop() => isPlaying = false;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Engine.Sound(clip, volume * volumeScale, pitch, Where);
        /// <summary>
        /// Only prints the sound, whereas Unity makes a temporary object with an AudioSource at
        /// that point and removes it when the clip ends.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) => Engine.Sound(clip, volume, 1f, "at " + position);
    }

    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public bool overrideSorting;
        public int sortingOrder;
        public string sortingLayerName = "Default";
    }

    public enum TextAnchor { UpperLeft, MiddleCenter }
    public enum TextureFormat { RGBA32 = 4 }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Font : Object { }
    public class Shader : Object
    {
        /// <summary>
        /// Always gives a new shader with that name, unlike Unity, which gives null for a name it
        /// cannot find.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }
    public class Material : Object
    {
        public Shader shader;
        public Material(Shader shader) => this.shader = shader;
    }

    public class Texture2D : Object
    {
        public readonly int width, height;
        Color32[] pixels;
        public FilterMode filterMode;
        /// <summary>
        /// Format and mip chain are ignored and Apply does nothing, whereas Unity uploads the
        /// pixels to the GPU on Apply.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) { this.width = width; this.height = height; }
        public void SetPixels32(Color32[] colors) => pixels = colors;
        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit };
    }

    public class TrailRenderer : Component
    {
        public float time, startWidth, endWidth;
        public Material material;
        public Color startColor, endColor;
    }
}
