/*
 * Gives the frame a hand-drawn look: the scene is drawn again through a hidden camera with a
 * replacement shader, and that foreground is combined with a background texture and outlines. In
 * play mode the renderer frees last frame's foreground texture and points the shared hidden camera
 * at a new one. It renders that camera synchronously, then runs two shader passes through a
 * temporary texture into the destination. The hidden camera is a static shared with
 * HeatVisionRenderer, which also reuses SetupCamera and GetTextureFromParameter. Outside play mode
 * the frame passes through unchanged.
 */
using System;
using UnityEngine.Scripting;

namespace UnityEngine.Rendering.PostProcessing
{
    [Serializable]
    [PostProcess(typeof(HandDrawnRenderer), PostProcessEvent.AfterStack, "Comic Book/Hand Drawn", false)]
    public sealed class HandDrawn : PostProcessEffectSettings
    {
        #region Parameters
        [Tooltip("Background image.")]
        public TextureParameter Background = new TextureParameter { value = null, defaultState = TextureParameterDefault.White };

        [Min(0f), Tooltip("Thickness of the foreground's outline.")]
        public IntParameter OutlineThickness = new IntParameter { value = 1 };

        [Tooltip("Color of the foreground outline."), ColorUsage(false)]
        public ColorParameter OutlineColor = new ColorParameter { value = Color.black };
        #endregion

        #region Methods
        public override bool IsEnabledAndSupported(PostProcessRenderContext context)
        {
            return enabled.value;
        }
        #endregion
    }

    [Preserve]
    sealed class HandDrawnRenderer : PostProcessEffectRenderer<HandDrawn>
    {
        #region Fields
        RenderTexture foregroundTexture;
        /// <summary>
        /// Static, so one hidden camera serves every HandDrawnRenderer and is also handed to
        /// HeatVisionRenderer.
        /// </summary>
        public static Camera ReplacementCamera;
        #endregion

        #region Methods
        public override void Render(PostProcessRenderContext context)
        {
            // The hidden camera is only set up in play mode; in the editor the frame is copied
            // through unchanged.
            if (!Application.isPlaying)
            {
                RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination);
                return;
            }

            context.command.BeginSample("HandDrawn");

            // Frees the previous frame's foreground texture, which was kept alive until now, after
            // detaching it from the camera.
            Release();
            foregroundTexture = context.GetScreenSpaceTemporaryRT(0, RenderTextureFormat.Default, RenderTextureReadWrite.Default, 0, 0);

            SetupCamera(context, foregroundTexture);
            // Renders the foreground synchronously into foregroundTexture so it is filled before
            // the passes below read it.
            ReplacementCamera.Render();

            var sheet = context.propertySheets.Get(Shader.Find("Hidden/LanlaBex/ComicBook/HandDrawn"));
            sheet.properties.SetTexture("_Background", GetTextureFromParameter(settings.Background));
            sheet.properties.SetInt("_OutlineThickness", settings.OutlineThickness);
            sheet.properties.SetColor("_OutlineColor", settings.OutlineColor);
            sheet.properties.SetFloat("_Width", context.width);
            sheet.properties.SetFloat("_Height", context.height);
            
            // Pass 0 processes the foreground into a temporary texture and pass 1 writes that into
            // the destination; context.source is not read on this path.
            RenderTexture temporary = context.GetScreenSpaceTemporaryRT(0, context.sourceFormat, RenderTextureReadWrite.Default, 0, 0);
            RuntimeUtilities.BlitFullscreenTriangle(context.command, foregroundTexture, temporary, sheet, 0);
            RuntimeUtilities.BlitFullscreenTriangle(context.command, temporary, context.destination, sheet, 1);

            RenderTexture.ReleaseTemporary(temporary);
            context.command.EndSample("HandDrawn");
        }

        public override void Release()
        {
            // The shared camera is detached first so it does not keep targeting the texture being
            // released; HeatVisionRenderer renders through the same camera.
            if (ReplacementCamera != null)
            {
                ReplacementCamera.targetTexture = null;
            }

            RenderTexture.ReleaseTemporary(foregroundTexture);
            foregroundTexture = null;
        }

        /// <summary>
        /// Reuses the heat-vision camera if it exists; otherwise it creates one and stores it in
        /// both statics, so the two effects share a single hidden camera. Each call first copies
        /// the rendering camera's current settings. The replacement shader, target texture and
        /// depth mode are applied after CopyFrom, so they take precedence over the copied values.
        /// </summary>
        internal static void SetupCamera(PostProcessRenderContext context, RenderTexture foregroundTexture)
        {
            if (ReplacementCamera == null && HeatVisionRenderer.ReplacementCamera != null)
            {
                ReplacementCamera = HeatVisionRenderer.ReplacementCamera;
            }
            else if (ReplacementCamera == null)
            {
                // Hidden from the hierarchy and parented to the rendering camera, so it does not
                // appear in the editor's list and moves with that camera.
                var go = new GameObject("Comic Book Replacement Camera")
                {
                    hideFlags = HideFlags.HideInHierarchy,
                    transform = { parent = context.camera.transform }
                };
                ReplacementCamera = go.AddComponent<Camera>();
                // A disabled camera does not render on its own; it draws only when Render is
                // called explicitly.
                ReplacementCamera.enabled = false;

                HeatVisionRenderer.ReplacementCamera = ReplacementCamera;
            }

            ReplacementCamera.CopyFrom(context.camera);
            // With a replacement tag, only objects whose shaders carry a ComicBookReplacement tag
            // matching a subshader of the replacement shader are drawn.
            ReplacementCamera.SetReplacementShader(Shader.Find("Hidden/ComicBookReplacement"), "ComicBookReplacement");
            ReplacementCamera.targetTexture = foregroundTexture;
            ReplacementCamera.forceIntoRenderTexture = true;
            ReplacementCamera.depthTextureMode = DepthTextureMode.None;
        }

        /// <summary>
        /// Returns the parameter's texture or, when it is null, the built-in black, white or
        /// transparent texture chosen by its default state. Any other default state returns null.
        /// HeatVisionRenderer uses it for the vizor.
        /// </summary>
        internal static Texture GetTextureFromParameter(TextureParameter textureParameter)
        {
            // Get the texture value, or replace it by the parameter default value is null
            Texture texture = textureParameter.value;
            if (texture == null)
            {
                switch (textureParameter.defaultState)
                {
                    case TextureParameterDefault.Black: texture = RuntimeUtilities.blackTexture; break;
                    case TextureParameterDefault.White: texture = RuntimeUtilities.whiteTexture; break;
                    case TextureParameterDefault.Transparent: texture = RuntimeUtilities.transparentTexture; break;
                }
            }

            return texture;
        }
        #endregion
    }
}
