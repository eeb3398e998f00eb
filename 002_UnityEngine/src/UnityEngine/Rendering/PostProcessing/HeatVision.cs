using System;
using UnityEngine.Scripting;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(HeatVisionRenderer), PostProcessEvent.AfterStack, "Comic Book/Heat Vision", false)]
    public sealed class HeatVision : PostProcessEffectSettings
    {
        #region Parameters
        [Header("Foreground"), Tooltip("Color of the foreground elements."), ColorUsage(false)]
        public ColorParameter ForegroundColor = new ColorParameter { value = Color.yellow };

        [Tooltip("Color of the foreground's outline."), ColorUsage(false)]
        public ColorParameter ForegroundOutlineColor = new ColorParameter { value = Color.white };

        [Min(0f), Tooltip("Thickness of the foreground's outline.")]
        public IntParameter ForegroundOutlineThickness = new IntParameter { value = 1 };


        [Header("Background"), Tooltip("Color of the background elements."), ColorUsage(false)]
        public ColorParameter BackgroundColor = new ColorParameter { value = Color.blue };

        [Tooltip("Color of the background outlines."), ColorUsage(false)]
        public ColorParameter BackgroundOutlineColor = new ColorParameter { value = Color.magenta };


        [Header("Background Outlines"), Min(0f), Tooltip("Thickness of the detail outlines.")]
        public FloatParameter DetailOutlineThickness = new FloatParameter { value = 1f };

        [Min(0f), Tooltip("Thickness of the detail outlines.")]
        public FloatParameter DetailOutlineDepthSensitivity = new FloatParameter { value = 0.1f };

        [Min(0f), Tooltip("Thickness of the detail outlines.")]
        public FloatParameter DetailOutlineNormalsSensitivity = new FloatParameter { value = 1f };


        [Header("Wave Effect"), Tooltip("Color of the background accents.")]
        public ColorParameter WaveColor = new ColorParameter { value = Color.red };

        /// <summary>
        /// The trigger sets this to positive infinity to mean the wave is complete.
        /// </summary>
        [Min(-8f), Tooltip("Distance of the wave effect.")]
        public FloatParameter WaveDistance = new FloatParameter { value = 0f };

        [Min(0f), Tooltip("Distance of the wave effect.")]
        public FloatParameter WaveTrail = new FloatParameter { value = 0f };

        [Tooltip("Halftone dot resolution.")]
        public FloatParameter HalftoneResolution = new FloatParameter { value = 150f };

        [Header("Vizor"), Tooltip("Vizor image.")]
        public TextureParameter Vizor = new TextureParameter { value = null, defaultState = TextureParameterDefault.Transparent };
        #endregion

        #region Methods
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value;
        }
        #endregion
    }
}
