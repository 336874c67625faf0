/*
 * Draws two screen-space hand images at the bottom centre of the screen and animates the right one
 * whenever FirstPersonController raises OnAttackStarted. Awake reuses objects named Hand_Left and
 * Hand_Right, and builds any missing hand on a borrowed or newly made overlay canvas, with a
 * generated round sprite when no sprite is assigned. Each attack event stores the right hand's
 * rest position and sprite when no swing is running. It then starts a coroutine that lifts,
 * enlarges and optionally flipbooks the hand before putting everything back.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

namespace EasyPeasyFirstPersonController{
    public class HandUI : MonoBehaviour
    {
        [Tooltip("Optional sprite for both hands. If null, a simple rounded rectangle will be generated.")]
        public Sprite handSprite;
        [Tooltip("Optional frames for an animated hand (provide sliced GIF frames or a sprite array). If set, these frames will be played during the attack animation.")]
        public Sprite[] handFrames;
        [Tooltip("Playback framerate for handFrames (frames per second)")]
        public float handFrameRate = 24f;
        [Tooltip("Size of the hand image in pixels")]
        public Vector2 handSize = new Vector2(220,220);
        [Tooltip("Horizontal spacing between hands (as a multiplier of hand width)")]
        public float handSpacing = 0.4f;
        [Tooltip("Vertical offset from bottom (pixels)")]
        public float bottomOffset = 30f;
        [Tooltip("How far the hand moves forward when attacking")]
        public float attackMove = 24f;
        [Tooltip("Duration of the attack animation (seconds)")]
        public float attackAnimDuration = 0.18f;

        private Image leftHand;
        private Image rightHand;
        /// <summary>
        /// Non-null only while DoAttackAnim runs, because the coroutine clears it at its end;
        /// PlayAttackAnim uses this to tell a fresh swing from a restart.
        /// </summary>
        private Coroutine animCoroutine;
        private Sprite rightOriginalSprite;
        /// <summary>
        /// Captured at the start of a fresh swing; the lift is added to it each frame and the hand
        /// is returned to it at the end.
        /// </summary>
        private Vector2 rightRestPosition;

        void Awake()
        {
            CreateOrFindHands();
        }

        void OnEnable()
        {
            // Subscribing here and unsubscribing in OnDisable keeps a disabled or destroyed HandUI
            // from receiving the static event.
            FirstPersonController.OnAttackStarted += PlayAttackAnim;
        }

        void OnDisable()
        {
            FirstPersonController.OnAttackStarted -= PlayAttackAnim;
        }

        void CreateOrFindHands()
        {
            GameObject lGO = GameObject.Find("Hand_Left");
            GameObject rGO = GameObject.Find("Hand_Right");
            // A hand is reused only when the named object carries an Image; a found object without
            // one leaves the field null, so a new hand is built.
            if (lGO != null) leftHand = lGO.GetComponent<Image>();
            if (rGO != null) rightHand = rGO.GetComponent<Image>();

            // If both exist, skip creation
            if (leftHand != null && rightHand != null) return;

            // Find or create canvas
            Canvas canvas = null;
            // An existing AttackCooldown_Canvas hosts the hands when it has a Canvas; only a
            // canvas made here gets the overlay setup and is kept across scene loads.
            GameObject canvGO = GameObject.Find("AttackCooldown_Canvas");
            if (canvGO != null) canvas = canvGO.GetComponent<Canvas>();
            GameObject canvasGO = canvas != null ? canvas.gameObject : new GameObject("HandUI_Canvas");
            if (canvas == null)
            {
                DontDestroyOnLoad(canvasGO);
                // Sorting order 2002 draws this canvas above the overlay canvases made at 2000 and
                // 1000 elsewhere in this program.
                canvas = canvasGO.AddComponent<Canvas>(); canvas.renderMode = RenderMode.ScreenSpaceOverlay; canvas.sortingOrder = 2002;
                // Scaling against a 1920x1080 reference, weighted evenly between width and height,
                // keeps the pixel sizes below in proportion at other resolutions.
                var scaler = canvasGO.AddComponent<CanvasScaler>(); scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize; scaler.referenceResolution = new Vector2(1920,1080); scaler.matchWidthOrHeight = 0.5f;
                canvasGO.AddComponent<GraphicRaycaster>();
            }

            if (leftHand == null)
            {
                var go = new GameObject("Hand_Left"); go.transform.SetParent(canvasGO.transform, false);
                leftHand = go.AddComponent<Image>(); leftHand.rectTransform.anchorMin = new Vector2(0.5f,0); leftHand.rectTransform.anchorMax = new Vector2(0.5f,0); leftHand.rectTransform.pivot = new Vector2(0.5f,0);
                // Anchor and pivot sit at bottom centre, so x is an offset from screen centre and
                // y a lift from the bottom edge: with 220 and 0.4 the left hand sits at (-88, 30)
                // and the right at (88, 30).
                leftHand.rectTransform.anchoredPosition = new Vector2(-handSize.x * handSpacing, bottomOffset);
                leftHand.rectTransform.sizeDelta = handSize; leftHand.color = Color.white; leftHand.sprite = handSprite ?? GenerateHandSprite(256, mirrored: true);
                leftHand.type = Image.Type.Simple;
                // Ensure left hand always faces forward (mirror it)
                leftHand.transform.localScale = new Vector3(-1, 1, 1);
            }

            if (rightHand == null)
            {
                var go = new GameObject("Hand_Right"); go.transform.SetParent(canvasGO.transform, false);
                rightHand = go.AddComponent<Image>(); rightHand.rectTransform.anchorMin = new Vector2(0.5f,0); rightHand.rectTransform.anchorMax = new Vector2(0.5f,0); rightHand.rectTransform.pivot = new Vector2(0.5f,0);
                rightHand.rectTransform.anchoredPosition = new Vector2(handSize.x * handSpacing, bottomOffset);
                rightHand.rectTransform.sizeDelta = handSize; rightHand.color = Color.white; rightHand.sprite = handSprite ?? GenerateHandSprite(256, mirrored: true);
                rightHand.type = Image.Type.Simple;
                // Ensure right hand always faces forward (unmirrored)
                rightHand.transform.localScale = new Vector3(1, 1, 1);
            }
        }

        

        /// <summary>
        /// Restarting stops the running swing first, so two coroutines never move the hand at once.
        /// The rest position and sprite are read only when no swing is running, so a mid-swing
        /// restart keeps them instead of the raised position and a frame sprite.
        /// </summary>
        void PlayAttackAnim()
        {
            if (animCoroutine != null) StopCoroutine(animCoroutine);
            else
            {
                rightRestPosition = rightHand.rectTransform.anchoredPosition;
                // cache original sprite so we can restore it after playing frames
                rightOriginalSprite = rightHand.sprite;
            }
            animCoroutine = StartCoroutine(DoAttackAnim());
        }

        IEnumerator DoAttackAnim(){
            float t = 0f;

            int frameCount = handFrames != null ? handFrames.Length : 0;

            while (t < attackAnimDuration)
            {
                t += Time.deltaTime;
                // p rises from 0 to 1 at half the duration and falls back toward 0. With 0.18 s,
                // at t = 0.09 p is 1, which lifts the hand by the full 24 and scales it to 1.12.
                float p = Mathf.Sin((t / attackAnimDuration) * Mathf.PI);
                float r = Mathf.Lerp(0f, attackMove, p);
                rightHand.rectTransform.anchoredPosition = rightRestPosition + new Vector2(0, r);
                float s = 1f + 0.12f * p;
                rightHand.rectTransform.localScale = new Vector3(s,s,1);

                // play frames if present
                if (frameCount > 0 && handFrameRate > 0f)
                {
                    // Frames follow elapsed time, not rendered frames, and wrap: at 24 fps and t =
                    // 0.1 the index is floor(2.4) = 2, modulo the frame count. A null entry keeps
                    // the previous sprite.
                    int idx = Mathf.FloorToInt(t * handFrameRate) % frameCount;
                    var f = handFrames[idx];
                    if (f != null) rightHand.sprite = f;
                }

                yield return null;
            }

            // restore positions and original sprite
            rightHand.rectTransform.anchoredPosition = rightRestPosition;
            rightHand.rectTransform.localScale = Vector3.one;
            // The sprite is restored only when frames could have replaced it. Clearing
            // animCoroutine lets the next attack capture a fresh rest pose.
            if (frameCount > 0) rightHand.sprite = rightOriginalSprite;
            animCoroutine = null;
        }

        Sprite GenerateHandSprite(int pixels, bool mirrored)
        {
            // Builds a square texture holding one filled disc with a transparent surround, without
            // mipmaps.
            var tex = new Texture2D(pixels, pixels, TextureFormat.RGBA32, false);
            var cols = new Color32[pixels*pixels];
            // For 256 pixels the disc has radius 115.2 and centre (128, 153.6), so it runs past
            // the top edge and leaves a transparent band about 38 pixels high at the bottom.
            float radius = pixels*0.45f; float cx = pixels*0.5f; float cy = pixels*0.6f;
            for (int y=0;y<pixels;y++)
            {
                for (int x=0;x<pixels;x++)
                {
                    float dx = x - cx; float dy = y - cy;
                    float d = Mathf.Sqrt(dx*dx+dy*dy);
                    int idx = y*pixels + x;
                    if (d <= radius) cols[idx] = new Color32(200,180,160,255); else cols[idx] = new Color32(0,0,0,0);
                }
            }
            tex.SetPixels32(cols); tex.Apply(); tex.filterMode = FilterMode.Bilinear;
            // The bottom-centre pivot matches the Image pivot, and using pixels as pixels-per-unit
            // makes the sprite one unit across at any resolution.
            return Sprite.Create(tex, new Rect(0,0,pixels,pixels), new Vector2(0.5f,0), pixels);
        }
    }
}
