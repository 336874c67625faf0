/*
 * Flashes screen overlays in response to two static events. Damage to the player fades out a
 * full-screen tinted image, and an enemy hit reported by FirstPersonController fades a small
 * centred square. Awake caches the player object, then finds each image by name or builds it on a
 * persistent overlay canvas; the enemy square joins the canvas of the player flash. Each image has
 * its own coroutine, and a new event stops the running one so the flash restarts at full strength.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace EasyPeasyFirstPersonController{
    /// <summary>
    /// Shows a red flash overlay when any damageable in the scene is damaged.
    /// Subscribes to DamageableSimple.OnAnyDamaged and fades an Image (Canvas) in/out.
    /// Add to a persistent GameObject in your scene (so it works across scenes).
    /// </summary>
    public class HitIndicator : MonoBehaviour
    {
        [Tooltip("Image used for the hit flash (should be on a Canvas). If null, will try to find GameObject named 'HitIndicator'.")]
        public Image hitImage;
        [Tooltip("How long the flash lasts and fades out")]
        public float flashDuration = 0.25f;
        [Tooltip("Color of the flash (alpha controls max intensity)")]
        public Color flashColor = new Color(1f, 0.2f, 0.2f, 0.8f);
        [Tooltip("Small centered image shown when the player hits an enemy (optional). If null the script will create one at runtime.")]
        public Image enemyHitImage;
        [Tooltip("Color used for the small enemy-hit indicator")]
        public Color enemyHitColor = new Color(1f, 1f, 1f, 0.9f);
        [Tooltip("Duration of the small enemy-hit flash")]
        public float enemyFlashDuration = 0.15f;
        /// <summary>
        /// Each handle is cleared by its own coroutine when it finishes; while set, it is stopped
        /// before a new flash starts.
        /// </summary>
        private Coroutine flashCoroutine;

        private GameObject playerGO;
        private Coroutine enemyFlashCoroutine;

        void Awake()
        {
            // Cache player root so we can reliably detect if a hit was the player
            var playerCtrl = FindObjectOfType<EasyPeasyFirstPersonController.FirstPersonController>();
            // Looked up once, so a FirstPersonController that appears after Awake is recognised
            // only by the component and tag checks in OnAnyDamaged.
            if (playerCtrl != null) playerGO = playerCtrl.gameObject;

            if (hitImage == null)
            {
                GameObject go = GameObject.Find("HitIndicator");
                if (go != null) hitImage = go.GetComponent<Image>();
            }

            if (hitImage == null)
            {
                // create a basic overlay canvas at runtime if not present
                CreateRuntimeIndicator();
            }

            // create or find enemy hit image
            if (enemyHitImage == null)
            {
                GameObject g = GameObject.Find("EnemyHitIndicator");
                if (g != null) enemyHitImage = g.GetComponent<Image>();
            }
            if (enemyHitImage == null)
            {
                CreateRuntimeEnemyIndicator();
            }

            if (hitImage != null)
            {
                // A found image may already be visible; zeroing its alpha hides it until the first
                // flash and keeps its colour channels.
                var c = hitImage.color; c.a = 0f; hitImage.color = c;
            }
        }
        void OnEnable(){
            DamageableSimple.OnAnyDamaged += OnAnyDamaged;
            EasyPeasyFirstPersonController.FirstPersonController.OnEnemyHit += OnEnemyHit;
        }
        void OnDisable(){
            DamageableSimple.OnAnyDamaged -= OnAnyDamaged;
            EasyPeasyFirstPersonController.FirstPersonController.OnEnemyHit -= OnEnemyHit;
        }

        void OnEnemyHit(DamageableSimple ds){
            if (ds == null) return;
            // Only show the small enemy indicator when both indicator images are available
            if (enemyHitImage == null) return;
            if (hitImage == null) return;
            if (enemyFlashCoroutine != null) StopCoroutine(enemyFlashCoroutine);
            enemyFlashCoroutine = StartCoroutine(FlashEnemy());
        }

        void OnAnyDamaged(DamageableSimple ds, float amount){
            if (ds == null) return;
            bool isPlayer = false;
            // Prefer explicit component or parent check
            if (ds.GetComponent<FirstPersonController>() != null || ds.GetComponentInParent<FirstPersonController>() != null) isPlayer = true;
            // Fallback: check reference to cached player transform or the Player tag
            if (!isPlayer && playerGO != null)
            {
                // The cached player object itself, or anything under it in the hierarchy, counts
                // as the player.
                if (ds.gameObject == playerGO || ds.transform.IsChildOf(playerGO.transform)) isPlayer = true;
            }
            if (!isPlayer && ds.gameObject.CompareTag("Player")) isPlayer = true;
            // Passing any one check is enough; damage to anything else produces no flash here.
            if (!isPlayer) return;
            if (hitImage == null) return;
            if (flashCoroutine != null) StopCoroutine(flashCoroutine);
            flashCoroutine = StartCoroutine(Flash());
        }

        void CreateRuntimeIndicator(){
            var canvasGO = new GameObject("HitIndicator_Canvas");
            DontDestroyOnLoad(canvasGO);
            // Sorting order 2000 draws this overlay above the score canvas at 1000 and below the
            // hand canvas at 2002.
            var canvas = canvasGO.AddComponent<Canvas>(); canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 2000;
            var scaler = canvasGO.AddComponent<CanvasScaler>(); scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize; scaler.referenceResolution = new Vector2(1920,1080); scaler.matchWidthOrHeight = 0.5f;
            canvasGO.AddComponent<GraphicRaycaster>();

            var go = new GameObject("HitIndicator"); go.transform.SetParent(canvasGO.transform, false);
            // Starts fully transparent in the flash hue, so nothing shows before the first hit.
            var img = go.AddComponent<Image>(); img.color = new Color(flashColor.r, flashColor.g, flashColor.b, 0f);
            var rt = img.rectTransform;
            // Anchors spanning 0 to 1 with a zero sizeDelta stretch the image over the whole
            // canvas.
            rt.anchorMin = Vector2.zero; rt.anchorMax = Vector2.one; rt.pivot = new Vector2(0.5f,0.5f); rt.anchoredPosition = Vector2.zero; rt.sizeDelta = Vector2.zero;
            hitImage = img;
        }

        void CreateRuntimeEnemyIndicator(){
            // reuse the existing canvas if present
            Canvas existing = null;
            // Sharing the flash image's canvas keeps both indicators under one sorting order. A
            // new canvas is built only when there is no flash image or it has no parent Canvas.
            if (hitImage != null) existing = hitImage.GetComponentInParent<Canvas>();
            var canvasGO = existing != null ? existing.gameObject : new GameObject("HitIndicator_Canvas");
            if (existing == null)
            {
                DontDestroyOnLoad(canvasGO);
                var canvas = canvasGO.AddComponent<Canvas>(); canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 2000;
                var scaler = canvasGO.AddComponent<CanvasScaler>(); scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize; scaler.referenceResolution = new Vector2(1920,1080); scaler.matchWidthOrHeight = 0.5f;
                canvasGO.AddComponent<GraphicRaycaster>();
            }

            var go = new GameObject("EnemyHitIndicator"); go.transform.SetParent(canvasGO.transform, false);
            var img = go.AddComponent<Image>(); img.color = new Color(enemyHitColor.r, enemyHitColor.g, enemyHitColor.b, 0f);
            var rt = img.rectTransform;
            // With no sprite set, the Image draws a plain 64 by 64 square of its colour in the
            // middle of the screen, sized at reference resolution.
            rt.anchorMin = new Vector2(0.5f,0.5f); rt.anchorMax = new Vector2(0.5f,0.5f); rt.pivot = new Vector2(0.5f,0.5f); rt.anchoredPosition = Vector2.zero; rt.sizeDelta = new Vector2(64,64);
            enemyHitImage = img;
        }

        IEnumerator FlashEnemy()
        {
            float elapsed = 0f;
            // Setting the full colour first makes a restart jump back to full alpha instead of
            // continuing from a faded value.
            enemyHitImage.color = enemyHitColor;
            while (elapsed < enemyFlashDuration)
            {
                elapsed += Time.deltaTime;
                // Alpha falls linearly: 0.9 over 0.15 s gives 0.45 after 0.075 s. Lerp clamps, so
                // a last step past the duration gives 0.
                float a = Mathf.Lerp(enemyHitColor.a, 0f, elapsed / enemyFlashDuration);
                var c = enemyHitImage.color; c.a = a; enemyHitImage.color = c;
                yield return null;
            }
            // Forcing alpha to 0 after the loop also covers a zero or negative duration, where the
            // loop body never runs.
            var c2 = enemyHitImage.color; c2.a = 0f; enemyHitImage.color = c2;
            enemyFlashCoroutine = null;
        }

        IEnumerator Flash()
        {
            float elapsed = 0f;
            hitImage.color = flashColor;
            while (elapsed < flashDuration)
            {
                elapsed += Time.deltaTime;
                // Same fade as FlashEnemy: with the default 0.8 over 0.25 s, alpha is 0.4 at 0.125
                // s.
                float a = Mathf.Lerp(flashColor.a, 0f, elapsed / flashDuration);
                var c = hitImage.color; c.a = a; hitImage.color = c;
                yield return null;
            }
            var c2 = hitImage.color; c2.a = 0f; hitImage.color = c2;
            flashCoroutine = null;
        }
    }
}
