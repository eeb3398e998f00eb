/*
 * Adds a post-processing effect that offsets colour channels by each pixel's distance from a focus
 * point. CMYKDepthOfField holds the settings edited in the inspector. Its renderer requests a
 * camera depth texture, copies the settings and the screen size into a shader sheet, and draws one
 * full-screen pass from source to destination. The effect runs after the stack and is kept out of
 * the scene view.
 */
using System;
using UnityEngine.Scripting;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(CMYKDepthOfFieldRenderer), PostProcessEvent.AfterStack, "Comic Book/CMYK Depth of Field", false)]
    public sealed class CMYKDepthOfField : PostProcessEffectSettings
    {
        #region Parameters
        [Tooltip("The camera's center of focus (m)")]
        public FloatParameter FocusDistance = new FloatParameter { value = 10f };

        [Min(0f), Tooltip("Size of focus area around focus center (m)")]
        public FloatParameter FocusArea = new FloatParameter { value = 20f };

        [Min(0f), Tooltip("Speed at which CMYK offsetting increases in intensity.")]
        public FloatParameter OffsetIntensity = new FloatParameter { value = .1f };

        [Min(0), Tooltip("CMYK Offset maximum intensity.")]
        public FloatParameter OffsetMaxIntensity = new FloatParameter { value = 10 };
        #endregion

        #region Methods
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            // Only the enabled state decides whether the effect renders; no platform feature is
            // checked.
            return enabled.value;
        }
        #endregion
    }

    [Preserve]
    sealed class CMYKDepthOfFieldRenderer : PostProcessEffectRenderer<CMYKDepthOfField>
    {
        #region Methods

        public override DepthTextureMode GetCameraFlags()
        {
            return DepthTextureMode.Depth;
        }

        public override void Render(PostProcessRenderContext context)
        {
            context.command.BeginSample("CMYKDepthOfField");
            var sheet = context.propertySheets.Get(Shader.Find("Hidden/LanlaBex/ComicBook/CMYKDepthOfField"));

            sheet.properties.SetFloat("_FocusDistance", settings.FocusDistance);
            // The shader receives half the focus area, so the default of 20 m is sent as 10, a
            // distance on each side of the focus centre.
            sheet.properties.SetFloat("_FocusArea", settings.FocusArea / 2f);
            sheet.properties.SetFloat("_OffsetIntensity", settings.OffsetIntensity);
            sheet.properties.SetFloat("_OffsetMax", settings.OffsetMaxIntensity);
            sheet.properties.SetFloat("_Width", context.width);
            sheet.properties.SetFloat("_Height", context.height);

            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);

            context.command.EndSample("CMYKDepthOfField");
        }
        #endregion
    }
}
