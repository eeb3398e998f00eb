/*
 * Adds a post-processing effect that offsets colour channels by per-pixel motion read from the
 * camera's motion vectors. The settings class decides whether the effect can run on this platform
 * and camera. The renderer asks for depth and motion-vector textures and, when TimeScaleRelative
 * is set, scales the threshold and intensity by the time scale. It then draws one full-screen
 * shader pass from source to destination.
 */
using System;
using UnityEngine.Scripting;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(CMYKMotionBlurRenderer), PostProcessEvent.AfterStack, "Comic Book/CMYK Motion Blur", false)]
    public sealed class CMYKMotionBlur : PostProcessEffectSettings
    {
        #region Parameters

        [Tooltip("Should motion blur intensity be relative to current timescale?")]
        public BoolParameter TimeScaleRelative = new BoolParameter { value = false };

        [Range(0f, 0.25f), Tooltip("Minimum motion required for CMYK Offsetting.")]
        public FloatParameter MinMotion = new FloatParameter { value = 0f };

        [Min(0f), Tooltip("Speed at which CMYK Offset increases in intensity.")]
        public FloatParameter OffsetIntensity = new FloatParameter { value = 1f };

        [Min(0), Tooltip("CMYK Offset maximum intensity.")]
        public FloatParameter OffsetMax = new FloatParameter { value = 10 };
        #endregion

        #region Methods
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            // The effect is skipped unless the platform supports motion vectors and the RGHalf
            // texture format, and it never runs while stereo rendering is active.
            return enabled.value
                && MinMotion < 1f
                && SystemInfo.supportsMotionVectors
                && TextureFormatUtilities.IsSupported(RenderTextureFormat.RGHalf)
                && !context.stereoActive;
        }
        #endregion
    }

    [Preserve]
    sealed class CMYKMotionBlurRenderer : PostProcessEffectRenderer<CMYKMotionBlur>
    {
        #region Methods

        public override DepthTextureMode GetCameraFlags()
        {
            return DepthTextureMode.Depth | DepthTextureMode.MotionVectors;
        }

        public override void Render(PostProcessRenderContext context)
        {
            context.command.BeginSample("CMYK Motion Blur");
            var sheet = context.propertySheets.Get(Shader.Find("Hidden/LanlaBex/ComicBook/MotionBlur"));

            // Clamped so the reciprocal below stays finite: a paused game (time scale 0) is
            // treated as 0.03.
            var timeScale = Mathf.Max(Time.timeScale, 0.03f);

            // MinMotion is squared before scaling: 0.1 becomes 0.01, and at time scale 0.5 with
            // TimeScaleRelative set it becomes 0.005, so slowed time lowers the threshold.
            sheet.properties.SetFloat("_MinMotion",
                settings.MinMotion * settings.MinMotion * (settings.TimeScaleRelative ? timeScale : 1));
            // Intensity is multiplied by 100 and, when relative, divided by the time scale: 1
            // becomes 100 at normal speed, 200 at half speed and about 3333 when paused.
            sheet.properties.SetFloat("_OffsetIntensity",
                settings.OffsetIntensity * 100 * (settings.TimeScaleRelative ? 1 / timeScale : 1));
            sheet.properties.SetFloat("_OffsetMax", settings.OffsetMax);
            sheet.properties.SetFloat("_Width", context.width);
            sheet.properties.SetFloat("_Height", context.height);

            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
            context.command.EndSample("CMYK Motion Blur");
        }
        #endregion
    }
}
