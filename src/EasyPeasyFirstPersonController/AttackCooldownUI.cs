/*
 * Draws a centered cooldown reticle: a radial fill that tracks the player's attack cooldown and a
 * dot whose alpha shows readiness. Awake looks up the controller. If either image reference is
 * unset, Awake builds an overlay canvas with both images under this object, then applies the fill
 * settings. Update polls GetAttackCooldownProgress every frame and keeps searching for the
 * controller until one exists. CreateRuntimeUI gets its round sprite from GenerateCircleSprite.
 */
using UnityEngine;
using UnityEngine.UI;

namespace EasyPeasyFirstPersonController
{
    public class AttackCooldownUI : MonoBehaviour
    {
        public float size = 48f;
        public UnityEngine.Color dotColor = new UnityEngine.Color(1f,1f,1f,0.9f);
        public UnityEngine.Color fillColor = new UnityEngine.Color(1f,1f,1f,0.6f);

        public Image centerDot;
        public Image radialFill;

        FirstPersonController player;

        void Awake()
        {
            // A null result is tolerated here, because Update retries the lookup every frame until
            // a controller appears.
            player = Object.FindObjectOfType<FirstPersonController>();
            // If only one image is assigned, CreateRuntimeUI still builds and overwrites both
            // references.
            if (centerDot == null || radialFill == null)
            {
                CreateRuntimeUI();
            }
            if (centerDot != null) centerDot.color = dotColor;
            if (radialFill != null)
            {
                radialFill.color = fillColor;
                radialFill.type = Image.Type.Filled;
                radialFill.fillMethod = Image.FillMethod.Radial360;
                radialFill.fillOrigin = (int)Image.Origin360.Top; // start at top
                radialFill.fillClockwise = false; // fills counter-clockwise
                radialFill.fillAmount = 1f; // show full progress when ready
            }
        }

        void Update()
        {
            if (player == null)
            {
                player = Object.FindObjectOfType<FirstPersonController>();
                if (player == null) return;
            }

            // p is clamped only for the fill, so the dot test below counts any raw value at or
            // above 1 as ready.
            float p = player.GetAttackCooldownProgress();
            // fillAmount: 0 => empty, 1 => full
            if (radialFill != null) radialFill.fillAmount = Mathf.Clamp01(p);
            if (centerDot != null)
            {
                // subtle center dot brightness (solid when ready)
                var col = dotColor;
                // The ready state overrides dotColor's alpha: with the default 0.9, the dot shows
                // 1 when ready and 0.6 while cooling down.
                if (p >= 1f) col.a = 1f; else col.a = 0.6f;
                centerDot.color = col;
            }
        }

        void CreateRuntimeUI()
        {
            GameObject canvasGO = new GameObject("AttackCooldown_Canvas");
            // The canvas lives under this component's object, so a scene load takes both away
            // and the next scene's reticle is the only one.
            canvasGO.transform.SetParent(transform, false);
            Canvas c = canvasGO.AddComponent<Canvas>();
            c.renderMode = RenderMode.ScreenSpaceOverlay;
            // This order places the canvas above overlay canvases that use a lower sorting order.
            c.sortingOrder = 2001;
            var scaler = canvasGO.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920,1080);
            // A value of 0.5 weights width and height equally when scaling against the 1920x1080
            // reference.
            scaler.matchWidthOrHeight = 0.5f;
            canvasGO.AddComponent<GraphicRaycaster>();

            // Container
            GameObject root = new GameObject("AttackCooldown");
            root.transform.SetParent(canvasGO.transform, false);
            RectTransform rt = root.AddComponent<RectTransform>();
            rt.anchorMin = new Vector2(0.5f,0.5f);
            rt.anchorMax = new Vector2(0.5f,0.5f);
            rt.pivot = new Vector2(0.5f,0.5f);
            rt.anchoredPosition = Vector2.zero;
            rt.sizeDelta = new Vector2(size, size);

            // Radial fill image
            GameObject fillGO = new GameObject("RadialFill");
            fillGO.transform.SetParent(root.transform, false);
            radialFill = fillGO.AddComponent<Image>();
            radialFill.rectTransform.sizeDelta = new Vector2(size, size);
            radialFill.color = fillColor;
            // Center dot
            GameObject dotGO = new GameObject("CenterDot");
            dotGO.transform.SetParent(root.transform, false);
            centerDot = dotGO.AddComponent<Image>();
            // The dot is 40% of the ring, so the default size of 48 gives 19.2 units.
            centerDot.rectTransform.sizeDelta = new Vector2(size * 0.4f, size * 0.4f);
            centerDot.color = dotColor;

            // Create a circular sprite for nicer visuals
            Sprite circle = GenerateCircleSprite(128);
            if (circle != null)
            {
                radialFill.sprite = circle; radialFill.type = Image.Type.Filled; radialFill.fillMethod = Image.FillMethod.Radial360;
                radialFill.fillOrigin = (int)Image.Origin360.Top; radialFill.fillClockwise = false; radialFill.fillAmount = 1f;
                // The dot stays a Simple image, so it always draws as a whole circle while only
                // the ring sweeps.
                centerDot.sprite = circle; centerDot.type = Image.Type.Simple;
            }
        }

        Sprite GenerateCircleSprite(int pixels)
        {
            // small guard
            if (pixels <= 4) pixels = 32;
            Texture2D tex = new Texture2D(pixels, pixels, TextureFormat.RGBA32, false);
            Color32[] pix = new Color32[pixels * pixels];
            float r = pixels * 0.5f;
            float r2 = r * r;
            for (int y = 0; y < pixels; y++)
            {
                for (int x = 0; x < pixels; x++)
                {
                    // The 0.5 offset measures from pixel centers: at 128 pixels r is 64, so pixel
                    // 0 sits at -63.5 and pixel 127 at 63.5, which keeps the disc symmetric.
                    float dx = x - r + 0.5f;
                    float dy = y - r + 0.5f;
                    float d2 = dx * dx + dy * dy;
                    int idx = y * pixels + x;
                    // Inside pixels are opaque white and outside ones transparent white, so the
                    // Image color alone tints the shape.
                    if (d2 <= r2)
                        pix[idx] = new Color32(255,255,255,255);
                    else
                        pix[idx] = new Color32(255,255,255,0);
                }
            }
            tex.SetPixels32(pix);
            // Apply uploads the pixel array to the texture, and without it the sprite would not
            // show the circle.
            tex.Apply();
            tex.filterMode = FilterMode.Bilinear;
            // Setting pixelsPerUnit to the texture size makes the sprite one unit wide, and the
            // pivot is centered.
            return Sprite.Create(tex, new Rect(0,0,pixels,pixels), new Vector2(0.5f,0.5f), pixels);
        }
    }
}
