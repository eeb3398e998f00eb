// Stand-in for Unity's post-processing package (UnityEngine.Rendering.PostProcessing), which can't be
// had here: the members that the effects call, and a layer that renders a volume's effects into
// command buffers that keep each blit instead of drawing it.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Rendering.PostProcessing
{
    #region Settings and parameters
    public enum PostProcessEvent { AfterStack }
    public enum TextureParameterDefault { None, Black, White, Transparent }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PostProcessAttribute : Attribute
    {
        internal readonly Type renderer;

        /// <summary>
        /// Only the renderer type is kept; the event type, menu item and scene-view flag, which the
        /// package's attribute stores, are dropped.
        /// </summary>
        public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView) =>
            this.renderer = renderer;
    }

    public class ParameterOverride<T>
    {
        public T value;
        public bool overrideState;

        public static implicit operator T(ParameterOverride<T> parameter) => parameter.value;
    }

    public sealed class FloatParameter : ParameterOverride<float> { }
    public sealed class IntParameter : ParameterOverride<int> { }
    public sealed class BoolParameter : ParameterOverride<bool> { }
    public sealed class ColorParameter : ParameterOverride<Color> { }

    public sealed class TextureParameter : ParameterOverride<Texture>
    {
        public TextureParameterDefault defaultState;
    }

    public abstract class PostProcessEffectSettings
    {
        public BoolParameter enabled = new BoolParameter { value = true };

        public virtual bool IsEnabledAndSupported(PostProcessRenderContext context) => enabled.value;
    }

    public sealed class PostProcessProfile
    {
        public List<PostProcessEffectSettings> settings = new List<PostProcessEffectSettings>();
    }

    public sealed class PostProcessVolume : MonoBehaviour
    {
        public PostProcessProfile profile;
    }
    #endregion

    #region Rendering
    public abstract class PostProcessEffectRenderer
    {
        internal PostProcessEffectSettings baseSettings;

        public virtual DepthTextureMode GetCameraFlags() => DepthTextureMode.None;

        public abstract void Render(PostProcessRenderContext context);

        public virtual void Release() { }
    }

    public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings
    {
        public T settings => (T)baseSettings;
    }

    public sealed class PostProcessRenderContext
    {
        public Camera camera;
        public CommandBuffer command;
        public RenderTargetIdentifier source, destination;
        public RenderTextureFormat sourceFormat;
        public int width, height;
        public bool stereoActive;
        public PropertySheetFactory propertySheets;

        public RenderTexture GetScreenSpaceTemporaryRT(int depthBufferBits, RenderTextureFormat colorFormat,
            RenderTextureReadWrite readWrite, int widthOverride, int heightOverride) =>
            RenderTexture.GetTemporary(widthOverride > 0 ? widthOverride : width, heightOverride > 0 ? heightOverride : height,
                depthBufferBits, colorFormat);
    }

    public sealed class PropertySheet
    {
        internal Shader shader;
        public MaterialPropertyBlock properties { get; } = new MaterialPropertyBlock();
    }

    public sealed class PropertySheetFactory
    {
        readonly Dictionary<Shader, PropertySheet> sheets = new Dictionary<Shader, PropertySheet>();

        public PropertySheet Get(Shader shader)
        {
            if (shader == null)
                throw new ArgumentException("Invalid shader (null)");
            if (!sheets.TryGetValue(shader, out var sheet))
                sheets[shader] = sheet = new PropertySheet { shader = shader };
            return sheet;
        }
    }

    public static class RuntimeUtilities
    {
        public static readonly Texture whiteTexture = new Texture { name = "White" };
        public static readonly Texture blackTexture = new Texture { name = "Black" };
        public static readonly Texture transparentTexture = new Texture { name = "Transparent" };

        public static void BlitFullscreenTriangle(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination) =>
            Add(cmd, source, destination, null, 0);

        public static void BlitFullscreenTriangle(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination,
            PropertySheet propertySheet, int pass)
        {
            // The package's method draws a fullscreen triangle, but this one only records a
            // BlitCommand. It also throws for a pass that the shader's text lacks, or for a
            // released temporary texture.
            if (pass < 0 || pass >= propertySheet.shader.passCount)
                throw new ArgumentOutOfRangeException(nameof(pass), $"{propertySheet.shader} has no pass {pass}");
            Add(cmd, source, destination, propertySheet, pass);
        }

        static void Add(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet sheet, int pass)
        {
            if (source.texture is RenderTexture { released: true } || destination.texture is RenderTexture { released: true })
                throw new InvalidOperationException("Blit of a released temporary texture");
            cmd.blits.Add(new BlitCommand(source.texture, destination.texture, sheet, pass));
        }
    }

    public static class TextureFormatUtilities
    {
        /// <summary>
        /// Every format counts as supported here, while the package asks the platform.
        /// </summary>
        public static bool IsSupported(RenderTextureFormat format) => true;
    }

    /// <summary>
    /// The host's part: renders a volume's enabled effects, in the profile's order, each through the
    /// renderer its [PostProcess] attribute names; a renderer is made once and kept across frames.
    /// </summary>
    public sealed class PostProcessLayer
    {
        readonly PostProcessVolume volume;
        readonly PropertySheetFactory propertySheets = new PropertySheetFactory();
        readonly Dictionary<Type, PostProcessEffectRenderer> renderers = new Dictionary<Type, PostProcessEffectRenderer>();

        public PostProcessLayer(PostProcessVolume volume) => this.volume = volume;

        /// <summary>
        /// Returns each effect rendered with the command buffer that holds its blits.
        /// </summary>
        public List<(PostProcessEffectSettings effect, CommandBuffer command)> Render(Camera camera, int width, int height, bool stereoActive = false)
        {
            var rendered = new List<(PostProcessEffectSettings, CommandBuffer)>();
            // Each effect draws into a new temporary texture, which becomes the next effect's
            // source, and each effect gets its own command buffer. Nothing is released here. A
            // renderer made for a type is reused on later frames with the current settings swapped
            // in.
            RenderTexture source = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.Default);
            foreach (var effect in volume.profile.settings)
            {
                var context = new PostProcessRenderContext
                {
                    camera = camera, command = new CommandBuffer(), width = width, height = height,
                    stereoActive = stereoActive, propertySheets = propertySheets
                };
                if (!effect.IsEnabledAndSupported(context))
                    continue;

                var type = effect.GetType().GetCustomAttribute<PostProcessAttribute>().renderer;
                if (!renderers.TryGetValue(type, out var renderer))
                    renderers[type] = renderer = (PostProcessEffectRenderer)Activator.CreateInstance(type, true);
                renderer.baseSettings = effect;
                camera.depthTextureMode |= renderer.GetCameraFlags();

                var destination = RenderTexture.GetTemporary(width, height, 0, RenderTextureFormat.Default);
                context.source = source;
                context.destination = destination;
                renderer.Render(context);
                rendered.Add((effect, context.command));
                source = destination;
            }

            return rendered;
        }
    }
    #endregion
}
