/*
 * Toggles the heat-vision post-processing effect with a key and animates its wave each frame. The
 * HeatVision settings come lazily from the PostProcessVolume on the same object.
 * EnableHeatVisionEffect flips the effect on or off and resets WaveDistance to 0, for the boot-up
 * animation, or to positive infinity, to skip it. While the effect is on and the distance is
 * finite, Update keeps increasing the distance.
 */
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

namespace LanlaBex.ComicBook
{
    [RequireComponent(typeof(PostProcessVolume))]
    [DisallowMultipleComponent]
    [AddComponentMenu("LanlaBex/Comic Book/Heat Vision Trigger")]
    public class HeatVisionTrigger : MonoBehaviour
    {
        #region Fields
        PostProcessVolume _postProcessVolume;
        HeatVision _heatVision;

        [SerializeField, Tooltip("Should the effect play a boot-up animation when triggered?")]
        bool bootUpAnimation = true;

        [SerializeField, Tooltip("Exponential speed of turn on animation's wave effect")]
        float waveSpeed = 25f;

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

        public HeatVision heatVision
        {
            get
            {
                if (_heatVision == null)
                {
                    _heatVision = PostProcessVolume.profile.settings.Find(x => x is HeatVision) as HeatVision;
                }

                return _heatVision;
            }
        }
        #endregion

        #region Methods

        private void Update()
        {
            if (Input.GetKeyDown(key))
            {
                EnableHeatVisionEffect(bootUpAnimation);
            }

            // The step grows with the distance, so the wave accelerates: with waveSpeed 25 and a
            // 0.02 s frame, distance 0 gains 0.5 and distance 50 gains (50/5 + 1) × 0.5 = 5.5. Max
            // keeps the factor at least 1, so negative distances down to -8 still advance.
            // Infinity stops the animation.
            if (heatVision.enabled && !float.IsPositiveInfinity(heatVision.WaveDistance))
            {
                heatVision.WaveDistance.value += Mathf.Max((heatVision.WaveDistance.value / 5f) + 1, 1f) * waveSpeed * Time.deltaTime;
            }
        }

        public void EnableHeatVisionEffect(bool bootUpAnimation = true)
        {
            // Each call flips the enabled state, so a second key press switches the effect off;
            // WaveDistance is reset in both cases.
            heatVision.enabled.value = !heatVision.enabled.value;
            heatVision.WaveDistance.overrideState = true;
            heatVision.WaveDistance.value = bootUpAnimation ? 0f : float.PositiveInfinity;
        }
        #endregion
    }
}
