using System;
using UnityEngine;
using UnityEngine.UI;

namespace EasyPeasyFirstPersonController
{
    /// <summary>
    /// One health component per object. The wound marker is not a child of this object; it sits on
    /// a canvas shared by every instance.
    /// </summary>
    [DisallowMultipleComponent]
    public class DamageableSimple : MonoBehaviour
    {
        [Header("Health")]
        public float maxHealth = 100f;
        /// <summary>
        /// Awake refills this from maxHealth when it is zero or below, so a zero here starts the
        /// object at full health.
        /// </summary>
        public float currentHealth = 100f;

        public Vector2 indicatorSize = new Vector2(48, 48);
        public float indicatorVerticalOffset = 2f;
        [Range(0f, 1f)]
        public float showBelowFraction = 0.51f;
        public Color indicatorColor = Color.red;
        [Header("Indicator")]
        [Tooltip("Sprite to use for the cross indicator. Optional: if null, will attempt to load Resources/cross or use a fallback.)")]
        public Sprite crossSprite;

        // Shared UI resources
        static Canvas sharedCanvas;
        /// <summary>
        /// Static, so every instance uses the one canvas found or built by the first Awake that
        /// runs.
        /// </summary>
        static RectTransform sharedCanvasRect;
        GameObject indicatorGO;
        Image indicatorImage;

        [Header("Distance Effects")]
        [Tooltip("Maximum distance at which the indicator is visible")]
        public float maxVisibleDistance = 30f;
        [Tooltip("Base size of the indicator at 1 unit distance")]
        public float baseScale = 1f;
        [Tooltip("How quickly the size decreases with distance (higher = shrinks faster)")]
        [Range(0.1f, 1f)]
        public float distanceScaleFactor = 0.5f;
        [Tooltip("How smoothly to interpolate changes")]
        [Range(1f, 20f)]
        public float smoothing = 10f;

        [Header("Debug")]
        [Tooltip("Force show indicator for debugging/testing")]
        public bool debugShowIndicator = false;

        Camera cam;
        private float currentScale = 1f; // Current interpolated scale value
        private float currentAlpha = 1f; // Current interpolated alpha value
        // Set by Die. Destroy is deferred, so a later hit in the same frame must not die again.
        private bool dead;

        // Reset values when added in editor
        void Reset()
        {
            currentHealth = maxHealth;
            maxVisibleDistance = 30f;
            baseScale = 1f;
            distanceScaleFactor = 0.5f;
            smoothing = 10f;
        }

        void Awake()
        {
            // A value above maxHealth is kept as is.
            if (currentHealth <= 0f) currentHealth = maxHealth;
            cam = Camera.main;
            EnsureSharedCanvas();
        }

        void EnsureSharedCanvas()
        {
            if (sharedCanvas != null) return;
            // An existing EnemyHealthCanvas is reused only if it has a Canvas. Otherwise a second
            // object with the same name is built.
            GameObject c = GameObject.Find("EnemyHealthCanvas");
            if (c != null)
            {
                sharedCanvas = c.GetComponent<Canvas>();
            }

            if (sharedCanvas == null)
            {
                GameObject go = new GameObject("EnemyHealthCanvas");
                sharedCanvas = go.AddComponent<Canvas>();
                sharedCanvas.renderMode = RenderMode.ScreenSpaceOverlay;
                sharedCanvas.overrideSorting = true;
                sharedCanvas.sortingOrder = 5000; // Very high to appear on top of everything
                var scaler = go.AddComponent<CanvasScaler>();
                scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                scaler.referenceResolution = new Vector2(1920, 1080);
                scaler.matchWidthOrHeight = 0.5f;
                go.AddComponent<GraphicRaycaster>();
            }

            // Cached so the marker can turn viewport coordinates into canvas units each frame.
            sharedCanvasRect = sharedCanvas.GetComponent<RectTransform>();
        }

        // Event fired when any DamageableSimple receives damage. Useful for enemies to react
        // to player attacks without relying on collider detection.
        public static event Action<DamageableSimple, float> OnAnyDamaged;

        // Event fired when any DamageableSimple dies (after points are added and before destroy).
        public static event Action<DamageableSimple> OnAnyDied;

        public void ApplyDamage(float amount)
        {
            currentHealth -= amount;

            // fire global damaged event so listeners can react
            try { OnAnyDamaged?.Invoke(this, amount); } catch { }

            // Listener exceptions above are swallowed, so a failing handler never skips this death
            // check.
            if (currentHealth <= 0f && !dead)
            {
                Die();
            }
        }

        /// <summary>
        /// Order matters: points are added, then OnAnyDied runs, then the marker goes. Destroy is
        /// deferred to the end of the frame, so listeners still see the object whole.
        /// </summary>
        void Die()
        {
            dead = true;
            // award points if this object is an Enemy to match Scoring rules
            var enemy = GetComponent<Enemy>();
            if (enemy != null)
            {
                try { Scoring.Instance?.AddPoints(enemy.pointsOnDeath); } catch { }
            }

            // notify global listeners that an object died
            try { OnAnyDied?.Invoke(this); } catch { }

            // The marker lives on the shared canvas, so it would outlive this object unless
            // destroyed here.
            RemoveIndicator();
            Destroy(gameObject);
        }

        void Update()
        {
            // Lazy re-acquire camera
            if (cam == null)
            {
                cam = Camera.main;
                // With no main camera, the marker is left as it was last frame.
                if (cam == null) return;
            }

            float distance = Vector3.Distance(cam.transform.position, transform.position);
            // The debug flag skips the health test but not the distance limit. With the defaults
            // the marker shows below 51 health and above 0.
            bool shouldShow = (distance <= maxVisibleDistance) &&
                            (debugShowIndicator ||
                             (currentHealth > 0f && currentHealth < (maxHealth * showBelowFraction)));

            // Scale target is baseScale / distance^factor, for example 1 / 4^0.5 = 0.5 at 4 units.
            // Alpha is 1 up to 80% of maxVisibleDistance, then falls to 0 at its end, for example
            // 0.5 at 27 of 30.
            if (shouldShow)
            {
                // Ensure indicator exists
                if (indicatorGO == null) CreateIndicator();

                // Calculate size that gets smaller with distance
                // Uses 1/(distance^factor) for a power-law falloff
                float targetScale = baseScale / Mathf.Pow(distance, distanceScaleFactor);
                
                // Calculate alpha based on distance for smooth fade
                float targetAlpha = Mathf.Clamp01((maxVisibleDistance - distance) / (maxVisibleDistance * 0.2f));
                
                // Smoothly interpolate towards target values
                currentScale = Mathf.Lerp(currentScale, targetScale, Time.deltaTime * smoothing);
                // At 60 fps with smoothing 10, each frame covers about a sixth of the gap. The
                // values persist while the marker is removed, so a new marker eases from the last
                // ones.
                currentAlpha = Mathf.Lerp(currentAlpha, targetAlpha, Time.deltaTime * smoothing);
                
                // Apply visual effects
                if (indicatorImage != null)
                {
                    // Color and alpha
                    Color col = indicatorColor;
                    // currentAlpha replaces the alpha of indicatorColor entirely.
                    col.a = currentAlpha;
                    indicatorImage.color = col;

                    // Scale
                    indicatorImage.rectTransform.localScale = Vector3.one * currentScale;
                }

                UpdateIndicatorPosition();
            }
            else
            {
                // Remove indicator if conditions aren't met
                RemoveIndicator();
            }
        }

        void CreateIndicator()
        {
            // Unity's null check is true once the canvas object is destroyed, for example by a
            // scene unload. The canvas is then found or rebuilt.
            if (sharedCanvas == null) EnsureSharedCanvas();

            indicatorGO = new GameObject("CrossIndicator");
            indicatorGO.transform.SetParent(sharedCanvas.transform, false);
            indicatorImage = indicatorGO.AddComponent<Image>();

            // Prefer a serialized sprite assigned on the prefab/inspector.
            Sprite chosen = crossSprite;
            // Sprite order is the inspector sprite, then Resources/cross, then the built-in
            // UISprite.
            if (chosen == null)
            {
                // Try loading from Resources folder
                chosen = Resources.Load<Sprite>("cross");
            }

            if (chosen != null)
            {
                indicatorImage.sprite = chosen;
            }
            else
            {
                // Fallback: attempt to load Unity's builtin UISprite resource
                var builtin = Resources.GetBuiltinResource<Sprite>("UI/Skin/UISprite.psd");
                if (builtin != null) indicatorImage.sprite = builtin;
            }
            indicatorImage.color = indicatorColor;

            var rt = indicatorImage.rectTransform;
            rt.sizeDelta = indicatorSize;
            rt.pivot = new Vector2(0.5f, 0.5f);
            // Anchored at the canvas centre, so anchoredPosition is an offset from screen centre,
            // matching the viewport maths below.
            rt.anchorMax = rt.anchorMin = new Vector2(0.5f, 0.5f);
            rt.localScale = Vector3.one;
            
            indicatorGO.SetActive(true);
        }

        void UpdateIndicatorPosition()
        {
            if (indicatorImage == null || cam == null || sharedCanvasRect == null) return;

            // World position slightly above the damageable so the indicator appears above heads
            Vector3 worldPos = transform.position + Vector3.up * indicatorVerticalOffset;
            Vector3 viewport = cam.WorldToViewportPoint(worldPos);
            // Points behind the camera project to mirrored x and y, so the marker is hidden
            // instead.
            if (viewport.z > 0f)
            {
                Rect rRect = sharedCanvasRect.rect;
                // Example: viewport x 0.75 on a 1920-wide canvas gives x = 480.
                Vector2 anchored = new Vector2((viewport.x - 0.5f) * rRect.width, (viewport.y - 0.5f) * rRect.height);
                indicatorImage.rectTransform.anchoredPosition = anchored;
                indicatorImage.enabled = true;
            }
            else
            {
                indicatorImage.enabled = false;
            }
        }

        void RemoveIndicator()
        {
            if (indicatorGO != null)
            {
                Destroy(indicatorGO);
                // Destroy is deferred. Clearing the fields lets the next Update build a fresh
                // marker.
                indicatorGO = null;
                indicatorImage = null;
            }
        }
    }
}
