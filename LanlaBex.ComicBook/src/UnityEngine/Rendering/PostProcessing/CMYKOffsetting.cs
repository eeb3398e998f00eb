/*
 * Adds a post-processing effect that shifts colour channels apart by a single intensity and is
 * allowed in the scene view. The renderer passes the intensity and the screen size to a shader and
 * draws one full-screen pass from source to destination.
 */
using System;
using UnityEngine.Scripting;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(CMYKOffsettingRenderer), PostProcessEvent.AfterStack, "Comic Book/CMYK Offsetting", true)]
    public sealed class CMYKOffsetting : PostProcessEffectSettings
    {
        #region Parameters
        [Tooltip("CMYK offset intensity.")]
        public FloatParameter OffsetIntensity = new FloatParameter { value = 0f };
        #endregion

        #region Methods
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            // An intensity of exactly zero skips the pass, so an enabled but idle effect adds no
            // blit; negative values still render.
            return enabled.value && OffsetIntensity != 0f;
        }
        #endregion
    }

    [Preserve]
    sealed class CMYKOffsettingRenderer : PostProcessEffectRenderer<CMYKOffsetting>
    {
        #region Methods

        public override void Render(PostProcessRenderContext context)
        {
            context.command.BeginSample("CMYKOffsetting");
            var sheet = context.propertySheets.Get(Shader.Find("Hidden/LanlaBex/ComicBook/CMYKOffsetting"));

            sheet.properties.SetFloat("_OffsetIntensity", settings.OffsetIntensity);
            sheet.properties.SetFloat("_Width", context.width);
            sheet.properties.SetFloat("_Height", context.height);

            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);

            context.command.EndSample("CMYKOffsetting");
        }
        #endregion
    }
}
