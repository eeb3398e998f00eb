using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

public class EffectTests
{
    /// <summary>
    /// One camera serves all Render calls of a test. The layer ORs each renderer's flags into its
    /// depthTextureMode, so the flags add up across calls.
    /// </summary>
    readonly Camera camera;

    public EffectTests()
    {
        Host.Reset();
        HandDrawnRenderer.ReplacementCamera = HeatVisionRenderer.ReplacementCamera = null;
        camera = new GameObject("Camera").AddComponent<Camera>();
    }

    // The effect's blits as the stand-in's layer renders it on the camera; null when it is skipped.
    List<BlitCommand> Render(PostProcessEffectSettings effect, int width = 1920, int height = 1080, bool stereoActive = false)
    {
        var volume = new GameObject("Volume").AddComponent<PostProcessVolume>();
        volume.profile = new PostProcessProfile { settings = { effect } };
        // A skipped effect leaves the list empty, so SingleOrDefault gives the default tuple, and
        // its null command makes the result null.
        return new PostProcessLayer(volume).Render(camera, width, height, stereoActive).SingleOrDefault().command?.blits;
    }

    /// <summary>
    /// Plain copies have no sheet, so they are left out of the pass list.
    /// </summary>
    static int[] Passes(List<BlitCommand> blits) => blits.Where(blit => blit.sheet != null).Select(blit => blit.pass).ToArray();

    [Fact]
    public void CMYKOffsettingRendersItsIntensityAndIsSkippedAtZero()
    {
        var blit = Assert.Single(Render(new CMYKOffsetting { OffsetIntensity = { value = 2f } }));
        Assert.Equal(0, blit.pass);
        Assert.Equal(2f, blit.sheet.properties.GetFloat("_OffsetIntensity"));
        Assert.Equal(1920f, blit.sheet.properties.GetFloat("_Width"));
        Assert.Equal(1080f, blit.sheet.properties.GetFloat("_Height"));

        // The test's name ties this skip to an intensity of zero.
        Assert.Null(Render(new CMYKOffsetting()));
    }

    [Fact]
    public void CMYKDepthOfFieldRendersHalfItsFocusAreaAndAsksForDepth()
    {
        var sheet = Assert.Single(Render(new CMYKDepthOfField())).sheet.properties;
        Assert.Equal(10f, sheet.GetFloat("_FocusDistance"));
        Assert.Equal(10f, sheet.GetFloat("_FocusArea"));
        Assert.Equal(0.1f, sheet.GetFloat("_OffsetIntensity"));
        Assert.Equal(10f, sheet.GetFloat("_OffsetMax"));
        Assert.Equal(1080f, sheet.GetFloat("_Height"));
        Assert.True(camera.depthTextureMode.HasFlag(DepthTextureMode.Depth));
    }

    [Fact]
    public void CMYKMotionBlurScalesWithTheTimeScaleWhenTimeRelativeAndIsSkippedInStereo()
    {
        var blur = new CMYKMotionBlur { MinMotion = { value = 0.2f }, OffsetIntensity = { value = 2f } };
        Time.timeScale = 0.5f;
        var sheet = Assert.Single(Render(blur)).sheet.properties;
        Assert.Equal(0.04f, sheet.GetFloat("_MinMotion"), 5);
        Assert.Equal(200f, sheet.GetFloat("_OffsetIntensity"), 3);
        Assert.True(camera.depthTextureMode.HasFlag(DepthTextureMode.MotionVectors));

        // At time scale 0.5, turning on TimeScaleRelative is expected to halve _MinMotion from
        // 0.04 to 0.02 and double _OffsetIntensity from 200 to 400.
        blur.TimeScaleRelative.value = true;
        sheet = Assert.Single(Render(blur)).sheet.properties;
        Assert.Equal(0.02f, sheet.GetFloat("_MinMotion"), 5);
        Assert.Equal(400f, sheet.GetFloat("_OffsetIntensity"), 3);
        // A paused time scale counts as 0.03.
        Time.timeScale = 0f;
        // 200 / 0.03 is about 6666.7, checked to one decimal place.
        Assert.Equal(200f / 0.03f, Assert.Single(Render(blur)).sheet.properties.GetFloat("_OffsetIntensity"), 1);

        Assert.Null(Render(blur, stereoActive: true));
    }

    [Fact]
    public void HalftoneBloomRunsItsChainOverACopyOfTheSource()
    {
        var bloom = new HalftoneBloom { SoftThreshold = { value = 0.5f } };
        var blits = Render(bloom);
        // Passes 1 and 2 each run three times between the single passes 0 and 3. The render
        // targets of the down chain are 1920 halved four times: 960, 480, 240 and 120.
        Assert.Equal(new[] { 0, 1, 1, 1, 2, 2, 2, 3 }, Passes(blits));
        var sheet = blits[^1].sheet.properties;
        Assert.Equal(new Vector4(1f, 0.5f, 1f, 0.25f / (0.5f + 1e-5f)), sheet.GetVector("_Filter"));
        Assert.Same(blits[0].destination, sheet.GetTexture("_SourceTex"));
        // Each level of the down chain halves the one before, and none is released before the up chain.
        Assert.Equal(new[] { 960, 480, 240, 120 }, blits.Skip(2).Take(4).Select(blit => ((RenderTexture)blit.destination).width));

        // On a small screen the down chain stops before a side drops under 2 pixels.
        bloom.Debug.value = true;
        // At 8 by 8, one pass 1 and one pass 2 are expected. With Debug on, the chain ends in pass
        // 4, where the full-size run above ended in pass 3.
        Assert.Equal(new[] { 0, 1, 2, 4 }, Passes(Render(bloom, 8, 8)));
    }

    [Fact]
    public void HandDrawnOutlinesTheForegroundOverAWhiteBackgroundInPlayModeOnly()
    {
        var handDrawn = new HandDrawn();
        // Play mode is off before any Host.Frame, so HandDrawn renders as one plain copy and makes
        // no replacement camera.
        Assert.Null(Assert.Single(Render(handDrawn)).sheet);
        Assert.Null(HandDrawnRenderer.ReplacementCamera);

        // Host.Frame turns play mode on.
        Host.Frame(0.1f);
        var blits = Render(handDrawn);
        Assert.Equal(new[] { 0, 1 }, Passes(blits));
        // Pass 0 reads the replacement camera's texture, and pass 1 reads pass 0's result.
        Assert.Same(HandDrawnRenderer.ReplacementCamera.targetTexture, blits[0].source);
        Assert.Same(blits[0].destination, blits[1].source);
        var sheet = blits[1].sheet.properties;
        Assert.Same(RuntimeUtilities.whiteTexture, sheet.GetTexture("_Background"));
        Assert.Equal(1, sheet.GetInt("_OutlineThickness"));
        Assert.Equal(Color.black, sheet.GetColor("_OutlineColor"));
    }

    [Fact]
    public void HeatVisionRendersItsSettingsAndSharesTheReplacementCameraWithHandDrawn()
    {
        Host.Frame(0.1f);
        var blit = Assert.Single(Render(new HeatVision { WaveDistance = { value = 3f } }));
        Assert.Equal(0, blit.pass);
        var sheet = blit.sheet.properties;
        Assert.Equal(Color.yellow, sheet.GetColor("_ForegroundColor"));
        Assert.Equal(Color.magenta, sheet.GetColor("_BackgroundOutlineColor"));
        Assert.Equal(0.1f, sheet.GetFloat("_DetailOutlineDepthSensitivity"));
        Assert.Equal(3f, sheet.GetFloat("_WaveDistance"));
        Assert.Equal(150f, sheet.GetFloat("_HalftoneResolution"));
        Assert.Same(RuntimeUtilities.transparentTexture, sheet.GetTexture("_Vizor"));
        // HasFlag with the union requires both Depth and DepthNormals to be set.
        Assert.True(camera.depthTextureMode.HasFlag(DepthTextureMode.Depth | DepthTextureMode.DepthNormals));

        var replacement = HeatVisionRenderer.ReplacementCamera;
        Assert.Same(replacement.targetTexture, sheet.GetTexture("_ForegroundTex"));
        Assert.False(replacement.enabled);
        Assert.Same(camera.transform, replacement.transform.parent);
        // Render builds a new layer, so this is a new HandDrawnRenderer, yet it is expected to
        // reuse the static camera that HeatVision made.
        Render(new HandDrawn());
        Assert.Same(replacement, HandDrawnRenderer.ReplacementCamera);
    }
}
