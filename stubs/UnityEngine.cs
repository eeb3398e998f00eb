// Stand-in for the Unity engine (UnityEngine), which can't be had here: only the members that the
// project's files, the example and the tests call. Nothing is drawn; Host.cs steps the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine.Scripting
{
    public sealed class PreserveAttribute : Attribute { }
}

namespace UnityEngine
{
    #region Attributes
    public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public sealed class MinAttribute : Attribute { public MinAttribute(float min) { } }
    public sealed class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public sealed class ColorUsageAttribute : Attribute { public ColorUsageAttribute(bool showAlpha) { } }
    public sealed class SerializeField : Attribute { }
    /// <summary>
    /// RequireComponent and DisallowMultipleComponent have no effect here: AddComponent neither
    /// adds a required component nor refuses a second one, as Unity's does.
    /// </summary>
    public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public sealed class DisallowMultipleComponent : Attribute { }
    public sealed class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }
    #endregion

    #region Objects and components
    public enum HideFlags { None = 0, HideInHierarchy = 1 }

    public class Object
    {
        public string name;
        public HideFlags hideFlags;

        public override string ToString() => name ?? GetType().Name;
    }

    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> all = new List<GameObject>();
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            all.Add(this);
        }

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        /// <summary>
        /// Only this object's flag changes, and Host checks activeSelf alone. So children of an
        /// inactive object still update, unlike in Unity, where deactivating a parent deactivates
        /// its children too.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public sealed class Transform : Component
    {
        public Transform parent;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => new Coroutine(routine);

        public void StopCoroutine(Coroutine routine) => Coroutine.running.Remove(routine);
    }

    /// <summary>
    /// Runs to its first yield when started, then is resumed after each frame's updates.
    /// </summary>
    public sealed class Coroutine
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();
        readonly IEnumerator routine;
        long wakeTicks;

        internal Coroutine(IEnumerator routine)
        {
            this.routine = routine;
            running.Add(this);
            Resume();
        }

        /// <summary>
        /// Only WaitForSecondsRealtime delays a coroutine. Any other yielded value resumes it next
        /// frame, including a nested IEnumerator, which Unity would run to its end first. A
        /// coroutine also keeps running after its object is deactivated, which would stop it in
        /// Unity.
        /// </summary>
        internal void Resume()
        {
            if (!running.Contains(this) || Time.realTicks < wakeTicks)
                return;
            if (!routine.MoveNext())
                running.Remove(this);
            else if (routine.Current is WaitForSecondsRealtime wait)
                wakeTicks = Time.realTicks + Time.Ticks(wait.seconds);
        }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class Camera : Behaviour
    {
        public RenderTexture targetTexture;
        public bool forceIntoRenderTexture;
        public DepthTextureMode depthTextureMode;

        /// <summary>
        /// Only these three fields are copied, whereas Unity's CopyFrom copies all camera settings
        /// and the transform too.
        /// </summary>
        public void CopyFrom(Camera other)
        {
            targetTexture = other.targetTexture;
            forceIntoRenderTexture = other.forceIntoRenderTexture;
            depthTextureMode = other.depthTextureMode;
        }

        /// <summary>
        /// Ignored here, whereas Unity would render this camera with the replacement shader from
        /// then on.
        /// </summary>
        public void SetReplacementShader(Shader shader, string replacementTag) { }

        /// <summary>
        /// The stand-in has no renderer: the target texture is left as it is.
        /// </summary>
        public void Render() { }
    }
    #endregion

    #region Input, time and platform
    public enum KeyCode { Space = 32, E = 101, H = 104, Q = 113 }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !heldBefore.Contains(key);
        public static bool GetKeyUp(KeyCode key) => heldBefore.Contains(key) && !held.Contains(key);
    }

    public static class Time
    {
        // Real time in microseconds, whole so that waits end on the frame they are due.
        internal static long realTicks;

        internal static long Ticks(float seconds) => (long)Math.Round(seconds * 1e6);

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public static class Mathf
    {
        public static float Max(float a, float b) => Math.Max(a, b);
    }

    public static class Application
    {
        public static bool isPlaying { get; internal set; }
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Fixed to true on every platform.
        /// </summary>
        public static bool supportsMotionVectors => true;
    }
    #endregion

    #region Rendering resources
    [Flags]
    public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }
    public enum RenderTextureFormat { Default, RGHalf }
    public enum RenderTextureReadWrite { Default }

    public record struct Color(float r, float g, float b, float a)
    {
        public static Color black => new Color(0, 0, 0, 1);
        public static Color white => new Color(1, 1, 1, 1);
        public static Color red => new Color(1, 0, 0, 1);
        public static Color blue => new Color(0, 0, 1, 1);
        public static Color yellow => new Color(1, 0.92f, 0.016f, 1);
        public static Color magenta => new Color(1, 0, 1, 1);
    }

    public record struct Vector4(float x, float y, float z, float w);

    public class Texture : Object { }

    public sealed class RenderTexture : Texture
    {
        public int width, height;
        internal bool released;

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format) =>
            new RenderTexture { width = width, height = height };

        /// <summary>
        /// The stand-in keeps no pool: a released texture is only marked, and a later blit of it fails.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp != null)
                temp.released = true;
        }
    }

    public sealed class Shader : Object
    {
        static Dictionary<string, Shader> shaders;
        internal int passCount;

        /// <summary>
        /// Finds a shader among the .shader files copied into Shaders/ beside the build's output, by
        /// its `Shader "name"` line; null when none declares the name.
        /// </summary>
        public static Shader Find(string name)
        {
            if (shaders == null)
            {
                var folder = Path.Combine(AppContext.BaseDirectory, "Shaders");
                shaders = (Directory.Exists(folder) ? Directory.GetFiles(folder, "*.shader") : new string[0])
                    .Select(File.ReadAllText)
                    .ToDictionary(text => Regex.Match(text, "Shader\\s+\"([^\"]+)\"").Groups[1].Value,
                        text => new Shader { passCount = Regex.Matches(text, "\\bPass\\s*\\{").Count });
                foreach (var shader in shaders)
                    shader.Value.name = shader.Key;
            }

            return shaders.GetValueOrDefault(name);
        }
    }

    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => values[name] = value;
        public void SetInt(string name, int value) => values[name] = value;
        public void SetColor(string name, Color value) => values[name] = value;
        public void SetVector(string name, Vector4 value) => values[name] = value;
        public void SetTexture(string name, Texture value) => values[name] = value;

        /// <summary>
        /// A name that was never set throws KeyNotFoundException here, where Unity returns a
        /// default value.
        /// </summary>
        public float GetFloat(string name) => (float)values[name];
        public int GetInt(string name) => (int)values[name];
        public Color GetColor(string name) => (Color)values[name];
        public Vector4 GetVector(string name) => (Vector4)values[name];
        public Texture GetTexture(string name) => (Texture)values[name];

        public override string ToString() => string.Join(", ", values.Select(value => $"{value.Key}={value.Value}"));
    }
    #endregion
}

namespace UnityEngine.Rendering
{
    public readonly struct RenderTargetIdentifier
    {
        internal readonly Texture texture;

        RenderTargetIdentifier(Texture texture) => this.texture = texture;

        public static implicit operator RenderTargetIdentifier(RenderTexture texture) => new RenderTargetIdentifier(texture);
    }

    /// <summary>
    /// One blit that a command buffer keeps; the sheet is null for a plain copy.
    /// </summary>
    public record BlitCommand(Texture source, Texture destination, PostProcessing.PropertySheet sheet, int pass);

    public sealed class CommandBuffer
    {
        public readonly List<BlitCommand> blits = new List<BlitCommand>();

        public void BeginSample(string name) { }
        public void EndSample(string name) { }
    }
}
