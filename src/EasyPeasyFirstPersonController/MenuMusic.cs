/*
 * Keeps one persistent music player that swaps tracks when scenes load and fades between them.
 * Awake keeps the first instance and destroys later ones, and Setup caches the AudioSource and
 * startup volume before any public call can use them. Public calls only set targetClip,
 * startVolume, targetVolume and fadeTimer. Update counts fadeTimer down in unscaled time, so fades
 * still run when the time scale is 0, and it applies the volume each frame.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace EasyPeasyFirstPersonController
{
    [RequireComponent(typeof(AudioSource))]
    public class MenuMusic : MonoBehaviour
    {
        [Header("Audio Clips")]
        public AudioClip menuMusic;
        public AudioClip gameMusic;

        [Header("Settings")]
        [Range(0f, 1f)] public float volume = 0.7f;
        [Tooltip("How long it takes to fade between tracks (seconds)")]
        public float crossfadeDuration = 2f;
        public bool playOnAwake = true;

        public static MenuMusic Instance { get; private set; }

        AudioSource audioSource;
        float fadeTimer = 0f;
        AudioClip targetClip;
        /// <summary>
        /// The inspector volume at startup; SetMuted restores this value, not the last one given to
        /// SetVolume.
        /// </summary>
        float defaultVolume;
        float startVolume;
        float targetVolume;

        void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
                DontDestroyOnLoad(gameObject);
                Setup();
            }
            else
            {
                // Destroying the whole GameObject means a duplicate brought in by a later scene
                // never plays or subscribes.
                Destroy(gameObject);
            }
        }

        void Setup()
        {
            audioSource = GetComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.loop = true;
            defaultVolume = volume;

            if (playOnAwake && menuMusic != null)
            {
                PlayMenuMusic(fade: false);
            }

            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        void OnDestroy()
        {
            if (Instance == this)
            {
                // Only the live instance subscribed, so only it unsubscribes and frees the
                // Instance slot.
                SceneManager.sceneLoaded -= OnSceneLoaded;
                Instance = null;
            }
        }

        void Update()
        {
            // Handle fade transition
            if (fadeTimer > 0f)
            {
                fadeTimer -= Time.unscaledDeltaTime;

                if (fadeTimer <= 0f)
                {
                    // Fade complete
                    audioSource.clip = targetClip;
                    // When the fade ends, the target clip and volume are applied outright; a null
                    // target leaves the source with no clip at volume 0.
                    audioSource.volume = targetVolume;

                    if (targetClip != null && !audioSource.isPlaying)
                    {
                        audioSource.Play();
                    }
                }
                else
                {
                    // Still fading. A change of track fades the old clip out over the first half,
                    // then starts the new one and fades it in over the second.
                    float progress = 1f - (fadeTimer / crossfadeDuration);
                    // With a 2 s fade and 1.5 s left, progress is 0.25, so the old clip plays at
                    // half its start volume.
                    if (audioSource.clip != targetClip && progress < 0.5f)
                    {
                        audioSource.volume = Mathf.Lerp(startVolume, 0f, progress * 2f);
                        return;
                    }
                    if (audioSource.clip != targetClip)
                    {
                        audioSource.clip = targetClip;
                        audioSource.volume = 0f;
                        if (targetClip != null) audioSource.Play();
                        // From -targetVolume the lerp below is silent at half way and reaches
                        // targetVolume at the end.
                        startVolume = -targetVolume;
                    }
                    // When the clip already matches, as in a volume-only change, this lerp runs
                    // over the whole fade from the volume captured at its start.
                    audioSource.volume = Mathf.Lerp(startVolume, targetVolume, progress);
                }
            }
        }

        void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            // Swap music based on scene name
            if (scene.name.ToLower().Contains("menu"))
            {
                PlayMenuMusic(true);
            }
            else
            {
                PlayGameMusic(true);
            }
        }

        // =========================
        // PUBLIC METHODS
        // =========================

        public void PlayMenuMusic(bool fade = true)
        {
            // A missing clip leaves the current music playing rather than fading to silence.
            if (menuMusic == null) return;
            FadeToClip(menuMusic, fade);
        }

        public void PlayGameMusic(bool fade = true)
        {
            if (gameMusic == null) return;
            FadeToClip(gameMusic, fade);
        }

        public void StopMusic(bool fade = true)
        {
            FadeToClip(null, fade);
        }

        void FadeToClip(AudioClip clip, bool fade)
        {
            // A zero duration is treated as instant, which also keeps Update from dividing by
            // zero.
            if (!fade || crossfadeDuration <= 0f)
            {
                // Instant switch
                audioSource.clip = clip;
                audioSource.volume = clip != null ? volume : 0f;
                if (clip != null) audioSource.Play();
                else audioSource.Stop();
                fadeTimer = 0f;
            }
            else
            {
                // Set up crossfade
                targetClip = clip;
                fadeTimer = crossfadeDuration;
                // Starting from the current volume lets a fade begun mid-fade continue from the
                // level that is playing.
                startVolume = audioSource.volume;
                targetVolume = clip != null ? volume : 0f;
            }
        }

        public void SetVolume(float newVolume, bool fade = true)
        {
            // Clamped to 0..1, so 1.5 becomes 1 and -0.2 becomes 0.
            volume = Mathf.Clamp01(newVolume);
            if (!fade || crossfadeDuration <= 0f)
            {
                audioSource.volume = volume;
            }
            else
            {
                // Keeping the current clip, or the track a running fade is heading for, makes the
                // fade a volume change only.
                if (fadeTimer <= 0f) targetClip = audioSource.clip;
                fadeTimer = crossfadeDuration;
                startVolume = audioSource.volume;
                targetVolume = volume;
            }
        }

        public void SetMuted(bool muted, bool fade = true)
        {
            SetVolume(muted ? 0f : defaultVolume, fade);
        }
    }
}
