// Stand-in for the Unity engine: the UI (UnityEngine.UI, TextMeshPro), UnityEvent, scene
// management and the Input System's keyboard. UI parts hold their state and draw nothing.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityStub;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() { foreach (var call in listeners.ToArray()) call(); }
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public RectTransform rectTransform => (RectTransform)transform;
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
        public enum Origin360 { Bottom, Right, Top, Left }
        public Sprite sprite;
        public Type type;
        public FillMethod fillMethod = FillMethod.Radial360;
        public int fillOrigin;
        public bool fillClockwise = true;
        public float fillAmount = 1f;
    }

    public class Text : Graphic
    {
        public string text = "";
        public TextAnchor alignment;
        public int fontSize = 14;
        public Font font;
    }

    public class CanvasScaler : Behaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800f, 600f);
        public float matchWidthOrHeight;
    }

    public class GraphicRaycaster : Behaviour { }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }
}

namespace TMPro
{
    public enum TextAlignmentOptions { TopLeft, Center }

    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public bool enableWordWrapping = true;
        public TextAlignmentOptions alignment;
        public float fontSize = 36f;
    }

    public class TMP_Dropdown : UnityEngine.MonoBehaviour
    {
        /// <summary>
        /// A plain field in this stub, so any number is kept as set and nothing is raised. In
        /// TextMeshPro, value is a property whose setter can invoke onValueChanged.
        /// </summary>
        public int value;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static int sceneCountInBuildSettings => Engine.sceneNames.Count;
        public static Scene GetActiveScene() => new Scene { name = Engine.ActiveScene };
        /// <summary>Takes effect at the start of the next frame.</summary>
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);
        internal static void RaiseLoaded(string name) => sceneLoaded?.Invoke(new Scene { name = name }, LoadSceneMode.Single);
        internal static void Clear() => sceneLoaded = null;
    }

    public static class SceneUtility
    {
        /// <summary>
        /// Builds the path from a fixed Assets/Scenes folder and the registered name, whereas Unity
        /// returns the path listed in Build Settings.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex) => "Assets/Scenes/" + Engine.sceneNames[buildIndex] + ".unity";
    }
}

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        /// <summary>
        /// Always gives a keyboard in this stub, while the Input System gives null when no keyboard
        /// is present.
        /// </summary>
        public static Keyboard current { get; } = new Keyboard();
        public Controls.KeyControl enterKey { get; } = new Controls.KeyControl(KeyCode.Return);
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class KeyControl
    {
        readonly KeyCode key;
        internal KeyControl(KeyCode key) => this.key = key;
        public bool wasPressedThisFrame => Input.GetKeyDown(key);
    }
}
