/*
 * Gives the frame a heat-vision look, with separate colours and outlines for foreground and
 * background and detail outlines tuned by depth and normals sensitivity. A coloured wave, halftone
 * dots and a vizor image are added on top. In play mode the renderer frees last frame's foreground
 * texture and lets HandDrawnRenderer.SetupCamera point the shared hidden camera at a new one. It
 * renders that camera, then binds every setting plus the foreground to one shader pass from source
 * to destination. WaveDistance is driven from outside, for example by HeatVisionTrigger. Outside
 * play mode the frame passes through unchanged.
 */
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

    [Preserve]
    sealed class HeatVisionRenderer : PostProcessEffectRenderer<HeatVision>
    {
        #region Fields
        RenderTexture foregroundTexture;
        /// <summary>
        /// Holds the same camera as HandDrawnRenderer.ReplacementCamera once either renderer has
        /// created it; SetupCamera keeps the two statics in step.
        /// </summary>
        public static Camera ReplacementCamera;
        #endregion

        #region Methods
        /// <summary>
        /// The detail outlines read the depth and normals textures.
        /// </summary>
        public override DepthTextureMode GetCameraFlags()
        {
            return DepthTextureMode.Depth | DepthTextureMode.DepthNormals;
        }

        public override void Render(PostProcessRenderContext context)
        {
            // As in the hand-drawn effect, the hidden camera is never set up outside play mode and
            // the frame is copied through.
            if (!Application.isPlaying)
            {
                RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination);
                return;
            }

            context.command.BeginSample("HeatVision");

            // The previous frame's texture is kept alive until now.
            Release();
            foregroundTexture = context.GetScreenSpaceTemporaryRT(0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 0, 0);

            // The one hidden camera is shared with HandDrawnRenderer, whichever renders first.
            HandDrawnRenderer.SetupCamera(context, foregroundTexture);
            // Renders the foreground synchronously so foregroundTexture is filled before the pass
            // that binds it as _ForegroundTex runs.
            ReplacementCamera.Render();

            var sheet = context.propertySheets.Get(Shader.Find("Hidden/LanlaBex/ComicBook/HeatVision"));
            sheet.properties.SetColor("_ForegroundColor", settings.ForegroundColor);
            sheet.properties.SetColor("_ForegroundOutlineColor", settings.ForegroundOutlineColor);
            sheet.properties.SetInt("_ForegroundOutlineThickness", settings.ForegroundOutlineThickness);
            sheet.properties.SetColor("_BackgroundColor", settings.BackgroundColor);
            sheet.properties.SetColor("_BackgroundOutlineColor", settings.BackgroundOutlineColor);
            sheet.properties.SetFloat("_DetailOutlineThickness", settings.DetailOutlineThickness);
            sheet.properties.SetFloat("_DetailOutlineDepthSensitivity", settings.DetailOutlineDepthSensitivity);
            sheet.properties.SetFloat("_DetailOutlineNormalsSensitivity", settings.DetailOutlineNormalsSensitivity);
            sheet.properties.SetColor("_WaveColor", settings.WaveColor);
            sheet.properties.SetFloat("_WaveDistance", settings.WaveDistance);
            sheet.properties.SetFloat("_WaveTrail", settings.WaveTrail);
            sheet.properties.SetFloat("_HalftoneResolution", settings.HalftoneResolution);
            sheet.properties.SetTexture("_Vizor", HandDrawnRenderer.GetTextureFromParameter(settings.Vizor));
            sheet.properties.SetTexture("_ForegroundTex", foregroundTexture);
            sheet.properties.SetFloat("_Width", context.width);
            sheet.properties.SetFloat("_Height", context.height);

            // A single pass reads the camera's own image as its source and writes the final frame,
            // unlike the two-pass hand-drawn effect.
            RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
            context.command.EndSample("HeatVision");
        }

        public override void Release()
        {
            // Detached first so the camera does not hold the texture while it is released.
            if (ReplacementCamera != null)
            {
                ReplacementCamera.targetTexture = null;
            }

            // Called at the start of each Render and on teardown, so each renderer holds at most
            // one foreground texture at a time.
            RenderTexture.ReleaseTemporary(foregroundTexture);
            foregroundTexture = null;
        }
        #endregion
    }
}
