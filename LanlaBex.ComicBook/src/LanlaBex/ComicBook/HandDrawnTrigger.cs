/*
 * Plays the hand-drawn post-processing look for a short burst when the key is pressed or when
 * EnableHandDrawnEffect is called, and can slow or speed game time while it lasts. The component
 * finds the HandDrawn settings in the PostProcessVolume on the same object and switches them on
 * with a randomly chosen background. It then starts a coroutine that later restores the time scale
 * and switches the effect off. A non-null resetCoroutine means a reset is still pending.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace LanlaBex.ComicBook
{
    [RequireComponent(typeof(PostProcessVolume))]
    [DisallowMultipleComponent]
    [AddComponentMenu("LanlaBex/Comic Book/Hand Drawn Trigger")]
    public class HandDrawnTrigger : MonoBehaviour
    {
        #region Fields
        PostProcessVolume _postProcessVolume;
        HandDrawn _handDrawn;

        [SerializeField, Min(0), Tooltip("Realtime duration off the effect (ms)")]
        float duration = 500f;

        [SerializeField, Tooltip("Muliplier for the time scale while the effect is active (can be used for slow motion effects)")]
        float timeScaleMultiplier = 1f;

        [SerializeField, Tooltip("Textures from which background texture is randomly selected on trigger")]
        Texture[] backgroundTextures;

        [SerializeField, Tooltip("Key used to trigger the effect")]
        KeyCode key = KeyCode.Space;
        #endregion

        #region Properties
        public PostProcessVolume PostProcessVolume
        {
            get
            {
                if (_postProcessVolume == null)
                {
                    _postProcessVolume = GetComponent<PostProcessVolume>();
                }

                return _postProcessVolume;
            }
        }

        public HandDrawn HandDrawn
        {
            get
            {
                if (_handDrawn == null)
                {
                    // Looks up the HandDrawn settings lazily in the volume's profile; if the
                    // profile has none, the field stays null and the lookup is retried on the next
                    // access.
                    _handDrawn = PostProcessVolume.profile.settings.Find(x => x is HandDrawn) as HandDrawn;
                }

                return _handDrawn;
            }
        }
        #endregion

        #region Fields
        Coroutine resetCoroutine;
        #endregion

        #region Methods

        void Update()
        {
            if (Input.GetKeyDown(key))
            {
                EnableHandDrawnEffect();
            }
        }

        public void EnableHandDrawnEffect()
        {
            // A pending reset has already multiplied the time scale, so it is divided back out
            // before the new coroutine multiplies it again; without this, repeated presses would
            // compound the multiplier (0.5, then 0.25, then 0.125).
            if (resetCoroutine != null)
            {
                StopCoroutine(resetCoroutine);
                Time.timeScale /= timeScaleMultiplier;
            }

            HandDrawn.enabled.value = true;
            HandDrawn.Background.overrideState = true;
            // The integer overload of Random.Range excludes its upper bound, so with three
            // textures the index is 0, 1 or 2.
            HandDrawn.Background.value = backgroundTextures[Random.Range(0, backgroundTextures.Length)];
            resetCoroutine = StartCoroutine(ResetEffect(duration));
        }

        IEnumerator ResetEffect(float duration)
        {
            Time.timeScale *= timeScaleMultiplier;
            // Waits in real seconds so the time-scale change does not stretch the effect: 500 ms
            // waits 0.5 s even with a multiplier of 0.1.
            yield return new WaitForSecondsRealtime(duration / 1000f);

            // Holding the key keeps the effect on past the duration; the reset continues on the
            // first frame the key is up.
            while (Input.GetKey(key))
            {
                yield return null;
            }

            Time.timeScale /= timeScaleMultiplier;

            HandDrawn.enabled.value = false;
            resetCoroutine = null;
        }
        #endregion
    }
}
