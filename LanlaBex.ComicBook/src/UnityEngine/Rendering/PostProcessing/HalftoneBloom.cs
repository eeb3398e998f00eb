/*
 * Adds a bloom effect whose glow is shaded with halftone dots. The renderer keeps a copy of the
 * unprocessed frame for the shader and brightness-filters the image into a half-resolution
 * texture. It halves that texture again for up to Iterations levels in total, then blends back up
 * the chain. Finally it combines the result with the frame, or in debug mode shows the raw bloom.
 * Every temporary texture in the chain is released within Render. The exception is the frame copy,
 * which lives until the next Render or Release.
 */
using System;
using UnityEngine.Scripting;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(HalftoneBloomRenderer), PostProcessEvent.AfterStack, "Comic Book/Halftone Bloom", true)]
    public sealed class HalftoneBloom : PostProcessEffectSettings
    {
        #region Parameters

        [Range(0f, 10f), Tooltip("Bloom overexposure threshold.")]
        public FloatParameter Threshold = new FloatParameter { value = 1f };

        [Range(0f, 1f), Tooltip("Bloom overexposure threshold.")]
        public FloatParameter SoftThreshold = new FloatParameter { value = 0f };

        [Min(0f), Tooltip("Bloom effect intensity.")]
        public FloatParameter Intensity = new FloatParameter { value = 1f };

        [Min(0f), Tooltip("Bloom effect scale.")]
        public FloatParameter SampleScale = new FloatParameter { value = 16f };

        [Range(1, 16), Tooltip("Bloom effect iteration count.")]
        public IntParameter Iterations = new IntParameter { value = 4 };

        [Range(0f, 1f), Tooltip("Halftone effect intensity.")]
        public FloatParameter HalftoneDotSize = new FloatParameter { value = 1 };

        [Tooltip("Halftone dot resolution.")]
        public FloatParameter HalftoneResolution = new FloatParameter { value = 250f };

        [Range(-90f, 90f), Tooltip("Halftone rotation offset.")]
        public FloatParameter HalftoneRotation = new FloatParameter { value = 0f };

        [Tooltip("Show raw halftone texture instead of blending with the original image.")]
        public BoolParameter Debug = new BoolParameter { value = false };
        #endregion
    }

    public sealed class HalftoneBloomRenderer : PostProcessEffectRenderer<HalftoneBloom>
    {
        #region Fields
        /// <summary>
        /// Shader pass indices handed to BlitFullscreenTriangle; they must match the order of the
        /// passes in the HalftoneBloom shader.
        /// </summary>
        const int BoxDownPrefilterPass = 0;
        const int BoxDownPass = 1;
        const int BoxUpPass = 2;
        const int ApplyBloomPass = 3;
        const int DebugBloomPass = 4;

        /// <summary>
        /// Holds the downsample chain, one slot per level; its 16 slots match the maximum of the
        /// Iterations range.
        /// </summary>
        RenderTexture[] textures = new RenderTexture[16];

        /// <summary>
        /// Copy of the unprocessed frame, bound as _SourceTex; it is kept across frames and freed
        /// at the start of the next Render or in Release.
        /// </summary>
        RenderTexture originalTexture;
        #endregion

        #region Methods

        public override DepthTextureMode GetCameraFlags()
        {
            return DepthTextureMode.Depth;
        }

        public override void Render(PostProcessRenderContext context)
        {
            context.command.BeginSample("HalftoneBloom");
            var sheet = context.propertySheets.Get(Shader.Find("Hidden/LanlaBex/ComicBook/HalftoneBloom"));

            // Soft-knee threshold curve: with Threshold 1 and SoftThreshold 0.5, knee is 0.5 and
            // the filter is (1, 0.5, 1, about 0.5). The 1e-5 keeps the last component finite when
            // SoftThreshold is 0.
            var knee = settings.Threshold * settings.SoftThreshold;
            var filter = new Vector4(settings.Threshold, settings.Threshold - knee, 2f * knee, 0.25f / (knee + 1e-5f));

            sheet.properties.SetVector("_Filter", filter);
            sheet.properties.SetFloat("_Intensity", settings.Intensity);
            sheet.properties.SetFloat("_SampleScale", settings.SampleScale);
            sheet.properties.SetFloat("_HalftoneDotSize", settings.HalftoneDotSize);
            sheet.properties.SetFloat("_HalftoneResolution", settings.HalftoneResolution);
            sheet.properties.SetFloat("_HalftoneRotation", settings.HalftoneRotation);

            RenderTexture.ReleaseTemporary(originalTexture);
            originalTexture = context.GetScreenSpaceTemporaryRT(0, context.sourceFormat, RenderTextureReadWrite.Default, 0, 0);
            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, originalTexture);

            sheet.properties.SetTexture("_SourceTex", originalTexture);

            // A second copy of the source feeds the prefilter and is released once the prefiltered
            // half-resolution texture exists.
            var last = context.GetScreenSpaceTemporaryRT(0, context.sourceFormat, RenderTextureReadWrite.Default, 0, 0);
            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, last);

            // Prefilter
            var width = context.width / 2;
            var height = context.height / 2;

            // The prefilter pass both thresholds and halves the image: 1920×1080 becomes 960×540
            // in textures[0].
            var current = textures[0] =
                RenderTexture.GetTemporary(width, height, 0, context.sourceFormat);

            RuntimeUtilities.BlitFullscreenTriangle(context.command, last, current, sheet, BoxDownPrefilterPass);
            RenderTexture.ReleaseTemporary(last);
            last = current;

            // Downsample
            int level = 1;

            // Each level halves the one before: with Iterations 4 and a 1080p frame this gives
            // 480×270, 240×135 and 120×67 in textures[1] to textures[3], leaving level at 4. If a
            // side would drop below 2 pixels the loop stops early, and level then equals the
            // number of textures created.
            for (; level < settings.Iterations; level++)
            {
                width /= 2;
                height /= 2;

                if (height < 2 || width < 2)
                    break;

                current = textures[level] = RenderTexture.GetTemporary(width, height, 0, context.sourceFormat);
                RuntimeUtilities.BlitFullscreenTriangle(context.command, last, current, sheet, BoxDownPass);
                last = current;
            }

            // Upsample
            for (level -= 2; level >= 0; level--)
            {
                // Starting two below the count skips the smallest texture, which is already in
                // last: with 4 levels it blits 120×67 into textures[2], then into [1] and [0],
                // releasing each source after use. Clearing the slot drops the array's reference.
                // With a single level this loop is skipped and last stays textures[0].
                current = textures[level];
                textures[level] = null;
                RuntimeUtilities.BlitFullscreenTriangle(context.command, last, current, sheet, BoxUpPass);
                RenderTexture.ReleaseTemporary(last);
                last = current;
            }

            // The debug pass writes the raw halftone bloom; the apply pass produces the image
            // blended with the original frame.
            if (settings.Debug)
            {
                RuntimeUtilities.BlitFullscreenTriangle(context.command, last, context.destination, sheet, DebugBloomPass);
            }
            else
            {
                RuntimeUtilities.BlitFullscreenTriangle(context.command, last, context.destination, sheet, ApplyBloomPass);
            }

            // last now holds textures[0], the half-resolution result of the chain, and is freed
            // here.
            RenderTexture.ReleaseTemporary(last);
            context.command.EndSample("HalftoneBloom");
        }

        public override void Release()
        {
            // Frees the frame copy that Render keeps alive between frames when the renderer is
            // torn down.
            RenderTexture.ReleaseTemporary(originalTexture);
            originalTexture = null;
        }
        #endregion
    }
}
