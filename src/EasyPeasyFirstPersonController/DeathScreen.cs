using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace EasyPeasyFirstPersonController
{
    // Creates a simple death overlay (panel + text + restart button) at runtime.
    // No prefabs or manual canvas setup required. Attach this to any GameObject in
    // your scene (for example, the GameController or an empty GameObject).
    [DisallowMultipleComponent]
    public class DeathScreen : MonoBehaviour
    {
        [Tooltip("Background color for the death screen panel")]
        public Color panelColor = new Color(0f, 0f, 0f, 0.75f);
        [Tooltip("Text shown when the player dies")]
        public string deathText = "You Died";
        [Tooltip("Label for the restart button")]
        public string restartLabel = "Restart";
        [Tooltip("Should the game be paused (timeScale=0) while death screen is shown?")]
        public bool pauseOnDeath = true;

        private GameObject canvasGO;
        private Canvas canvas;
        private GameObject panelGO;
        private GameObject buttonGO;
        // The canvas outlives the scene, and Hide leaves it inactive where a name lookup misses it.
        private static GameObject keptCanvasGO;

        /// <summary>
        /// Builds the overlay once, up front, and leaves it inactive, so Show only has to switch it
        /// on when the event fires.
        /// </summary>
        private void Awake()
        {
            CreateRuntimeUI();
        }

        private void OnEnable()
        {
            // Subscribing to a static event: the matching unsubscribe in OnDisable is required, or
            // a destroyed DeathScreen stays in the invocation list and is called after scene
            // reload.
            try { DamageableSimple.OnAnyDied += OnAnyDied; } catch { }
        }

        private void OnDisable()
        {
            try { DamageableSimple.OnAnyDied -= OnAnyDied; } catch { }
        }

        private void OnDestroy()
        {
            // The panel and its button belong to this instance; the kept canvas gets a new one
            // from the next scene's DeathScreen.
            if (panelGO != null) Destroy(panelGO);
        }

        private void OnAnyDied(DamageableSimple ds)
        {
            // Any damageable dying raises this event, so enemy deaths pass through here too and
            // must be filtered out before showing the overlay.
            if (ds == null) return;
            // Ensure we only notify for player death (robust): prefer tag or FirstPersonController presence
            if (ds.GetComponent<FirstPersonController>() == null && !ds.gameObject.CompareTag("Player")) return;
            Show();
        }

        private void CreateRuntimeUI()
        {
            // Reuse existing runtime canvas if present (prevents duplicate canvases across scenes)
            GameObject existing = keptCanvasGO != null ? keptCanvasGO : GameObject.Find("DeathScreen_Canvas");
            // The canvas is kept alive by DontDestroyOnLoad, so after a Restart the new scene's
            // DeathScreen finds the old one instead of creating a second.
            if (existing != null)
            {
                canvasGO = existing;
                canvas = canvasGO.GetComponent<Canvas>();
            }

            // Also covers an object named DeathScreen_Canvas that has no Canvas component; a fresh
            // canvas is then created and the found object is no longer used.
            if (canvas == null)
            {
                canvasGO = new GameObject("DeathScreen_Canvas");
                DontDestroyOnLoad(canvasGO);
                keptCanvasGO = canvasGO;
                canvas = canvasGO.AddComponent<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                canvas.overrideSorting = true;
                // Make sure the death screen draws above all other UI
                canvas.sortingOrder = 32767;
                var scaler = canvasGO.AddComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                // With match 0.5, scaling blends width and height equally; at 3840x2160 every size
                // here doubles, so the 48-point text renders at 96.
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.matchWidthOrHeight = 0.5f;
                // Without a GraphicRaycaster the restart button would draw but never receive
                // clicks.
                canvasGO.AddComponent<GraphicRaycaster>();
            }

            // Panel
            panelGO = new GameObject("DeathPanel");
            panelGO.transform.SetParent(canvasGO.transform, false);
            var img = panelGO.AddComponent<Image>();
            img.color = panelColor;
            var panelRT = panelGO.GetComponent<RectTransform>();
            panelRT.anchorMin = Vector2.zero;
            panelRT.anchorMax = Vector2.one;
            panelRT.offsetMin = Vector2.zero;
            panelRT.offsetMax = Vector2.zero;

            // Text
            var textGO = new GameObject("DeathText");
            textGO.transform.SetParent(panelGO.transform, false);
            var txt = textGO.AddComponent<Text>();
            txt.text = deathText;
            txt.alignment = TextAnchor.MiddleCenter;
            txt.color = Color.white;
            txt.fontSize = 48;
            // Legacy Text shows nothing without a font; this built-in font avoids needing an asset
            // in the project.
            txt.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            var txtRT = textGO.GetComponent<RectTransform>();
            txtRT.anchorMin = new Vector2(0.1f, 0.6f);
            txtRT.anchorMax = new Vector2(0.9f, 0.85f);
            txtRT.offsetMin = txtRT.offsetMax = Vector2.zero;

            // Button
            buttonGO = new GameObject("RestartButton");
            buttonGO.transform.SetParent(panelGO.transform, false);
            var btnImage = buttonGO.AddComponent<Image>();
            btnImage.color = new Color(0.9f,0.9f,0.9f,1f);
            var btn = buttonGO.AddComponent<Button>();
            btn.onClick.AddListener(Restart);
            var btnRT = buttonGO.GetComponent<RectTransform>();
            btnRT.anchorMin = new Vector2(0.35f, 0.35f);
            btnRT.anchorMax = new Vector2(0.65f, 0.5f);
            btnRT.offsetMin = btnRT.offsetMax = Vector2.zero;

            // Label for button
            var labelGO = new GameObject("Label");
            labelGO.transform.SetParent(buttonGO.transform, false);
            var lbl = labelGO.AddComponent<Text>();
            lbl.text = restartLabel;
            lbl.alignment = TextAnchor.MiddleCenter;
            lbl.color = Color.black;
            lbl.fontSize = 24;
            lbl.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            var lblRT = labelGO.GetComponent<RectTransform>();
            lblRT.anchorMin = Vector2.zero;
            lblRT.anchorMax = Vector2.one;
            lblRT.offsetMin = lblRT.offsetMax = Vector2.zero;

            // Start hidden and force top sorting so it renders above other Screen Space Overlay UIs
            try {
                canvas.overrideSorting = true;
                canvas.sortingOrder = 32767;
                // If the project defines a sorting layer named 'UI', use it so the screen draws above others
                canvas.sortingLayerName = "UI";
            } catch { }
            // Deactivating the root hides panel, text and button together and keeps the button
            // from taking clicks while play goes on.
            canvasGO.SetActive(false);
        }

        private void Show()
        {
            if (canvasGO == null)
            {
                CreateRuntimeUI();
            }
            canvasGO.SetActive(true);
            // Ensure it's drawn last (truly topmost) while active
            try
            {
                canvasGO.transform.SetAsLastSibling();
            }
            catch { }
            // timeScale 0 stops physics and anything scaled by deltaTime, but unscaled UI input
            // still works, so the button stays usable.
            if (pauseOnDeath) Time.timeScale = 0f;
            // Show cursor so player can interact with the death UI
            Cursor.lockState = CursorLockMode.None;
            Cursor.visible = true;
        }

        private void Hide()
        {
            if (canvasGO == null) return;
            canvasGO.SetActive(false);
            // Only undoes the pause when this component set it, so a timeScale chosen elsewhere is
            // left alone when pauseOnDeath is off.
            if (pauseOnDeath) Time.timeScale = 1f;
            // Restore prior cursor state (assume locked/hidden for FPS controller)
            Cursor.lockState = CursorLockMode.Locked;
            Cursor.visible = false;
        }

        // Public so other scripts (like buttons) can call it, or the player via code
        public void Restart()
        {
            // Clean up UI
            Hide();
            // Don't allow timeScale to remain 0 during scene reload — ensure the new scene runs normally
            if (pauseOnDeath) Time.timeScale = 1f;
            // Reload the current scene
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
}
