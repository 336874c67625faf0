/*
 * Holds one persistent score total and mirrors it into a Text element. Awake keeps the first
 * instance and destroys later ones before they touch the UI. It then finds a text named ScoreText
 * or builds one on its own overlay canvas. AddPoints changes the total and refreshes the text.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyPeasyFirstPersonController{
    /// <summary>
    /// Singleton score manager. Create a persistent GameObject with this component.
    /// Other scripts can call Scoring.Instance.AddPoints(n) to increase score.
    /// </summary>
    public class Scoring : MonoBehaviour
    {
        [Tooltip("Current points (read-only at runtime)")]
        public int points = 0;
        [Tooltip("Optional UI Text to update with the score. If null, will try to find a GameObject named 'ScoreText'")]
        public Text scoreText;

        // Score prefix (before the number). Defaults to "Score: " but can be set in inspector to "XP: " etc.
        public string scorePrefix = "Score: ";

        public static Scoring Instance { get; private set; }

        void Awake()
        {
            // The return stops a duplicate before it can find or create a second score text.
            if (Instance == null) { Instance = this; DontDestroyOnLoad(gameObject); }
            else { Destroy(gameObject); return; }

            if (scoreText == null)
            {
                var go = GameObject.Find("ScoreText");
                if (go != null) scoreText = go.GetComponent<Text>();
            }

            if (scoreText == null)
            {
                CreateRuntimeScoreText();
            }

            UpdateUI();
        }

        void CreateRuntimeScoreText()
        {
            // Create a simple overlay canvas only if none exists
            var canvasGO = new GameObject("Score_Canvas");
            DontDestroyOnLoad(canvasGO);
            var canvas = canvasGO.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceOverlay;
            // Sorting order 1000 puts this canvas below the hit and hand overlays made at 2000 and
            // 2002.
            canvas.sortingOrder = 1000;
            var scaler = canvasGO.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920,1080);
            scaler.matchWidthOrHeight = 0.5f;
            canvasGO.AddComponent<GraphicRaycaster>();

            var textGO = new GameObject("ScoreText");
            textGO.transform.SetParent(canvasGO.transform, false);
            var txt = textGO.AddComponent<Text>();
            // Uses Unity's built-in legacy font, so the text renders without an imported font
            // asset.
            txt.font = Resources.GetBuiltinResource<Font>("LegacyRuntime.ttf");
            txt.fontSize = 24;
            txt.alignment = TextAnchor.UpperLeft;
            txt.color = Color.white;
            var rt = txt.rectTransform;
            // Anchor and pivot at the top-left corner place the 400 by 60 box 10 units right of
            // and below that corner.
            rt.anchorMin = new Vector2(0f, 1f); rt.anchorMax = new Vector2(0f, 1f); rt.pivot = new Vector2(0f, 1f);
            rt.anchoredPosition = new Vector2(10f, -10f);
            rt.sizeDelta = new Vector2(400f, 60f);
            scoreText = txt;
        }

        public void AddPoints(int amount)
        {
            // Zero is ignored; negative amounts lower the total, which has no lower bound.
            if (amount == 0) return;
            points += amount;
            UpdateUI();
        }

        void UpdateUI()
        {
            // With the default prefix and 15 points the text reads "Score: 15". When no text is
            // set, points still change but nothing is displayed.
            if (scoreText != null) scoreText.text = scorePrefix + points.ToString();
        }
    }
}
