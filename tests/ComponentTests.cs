/*
 * Drives the demo behaviours through Host frames of 0.1 s and checks what they do to the cameras,
 * the time scale and the effects' settings. Each test builds its objects and fills private fields
 * by reflection. It then steps frames with chosen held keys and asserts after given frames. A key
 * counts as pressed in the first frame that lists it and as released in the next frame without it,
 * so the pattern of Frames calls sets the timing of presses and releases.
 */
using System.Linq;
using System.Reflection;
using LanlaBex.ComicBook;
using LanlaBex.ComicBook.Demo;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using Xunit;

// The engine's scene, time and input are static, as in Unity, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class ComponentTests
{
    /// <summary>
    /// Host.Reset empties the static scene before each test. Otherwise objects from earlier tests
    /// would stay in GameObject.all and keep getting Update calls.
    /// </summary>
    public ComponentTests() => Host.Reset();

    // Fills a serialized field as Unity's inspector would.
    static void Serialize(object component, string field, object value) =>
        component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);

    static PostProcessVolume Volume(params PostProcessEffectSettings[] effects)
    {
        var volume = new GameObject("Volume").AddComponent<PostProcessVolume>();
        volume.profile = new PostProcessProfile();
        volume.profile.settings.AddRange(effects);
        return volume;
    }

    static void Frames(int count, params KeyCode[] held)
    {
        for (int i = 0; i < count; i++)
            Host.Frame(0.1f, held);
    }

    [Fact]
    public void CameraSwitcherShowsOneCameraAndWrapsBothWays()
    {
        var switcher = new GameObject("Cameras").AddComponent<CameraSwitcher>();
        switcher.Cameras.AddRange(Enumerable.Range(0, 3).Select(i => new GameObject("Camera " + i).AddComponent<Camera>()));
        // Assert.Single also checks that exactly one camera is active.
        int Active() => switcher.Cameras.IndexOf(Assert.Single(switcher.Cameras, camera => camera.gameObject.activeSelf));

        Frames(1);
        Assert.Equal(0, Active());
        // Cameras switch as the key is released.
        Frames(1, KeyCode.Q);
        // The asserts expect Q's release to step back from 0 and wrap to 2. Each release of E
        // steps forward, from 2 to 0 and then from 0 to 1.
        Assert.Equal(0, Active());
        Frames(1);
        Assert.Equal(2, Active());
        Frames(1, KeyCode.E);
        Frames(1);
        Assert.Equal(0, Active());
        Frames(1, KeyCode.E);
        Frames(1);
        Assert.Equal(1, Active());
    }

    [Fact]
    public void HandDrawnTriggerSlowsTimeWithARandomBackgroundUntilItsDurationEnds()
    {
        var handDrawn = new HandDrawn();
        handDrawn.enabled.value = false;
        var trigger = Volume(handDrawn).gameObject.AddComponent<HandDrawnTrigger>();
        var backgrounds = new[] { new Texture(), new Texture() };
        Serialize(trigger, "backgroundTextures", backgrounds);
        Serialize(trigger, "timeScaleMultiplier", 0.5f);

        Frames(1, KeyCode.Space);
        Assert.True(handDrawn.enabled);
        Assert.Contains(handDrawn.Background.value, backgrounds);
        Assert.Equal(0.5f, Time.timeScale);
        // Pressed again while on: the wait starts over and the time scale is not halved twice.
        Frames(2);
        // At 0.1 s of real time a frame, the presses fall at 0.1 s and 0.4 s. The effect must
        // still be on at 0.8 s and off at 0.9 s, which is 500 ms after the second press, so only
        // the later press counts.
        Frames(1, KeyCode.Space);
        Frames(4);
        Assert.True(handDrawn.enabled);
        Assert.Equal(0.5f, Time.timeScale);
        Frames(1);
        Assert.False(handDrawn.enabled);
        Assert.Equal(1f, Time.timeScale);

        // Held past its 500 ms, it stays on until the key is released.
        Frames(8, KeyCode.Space);
        Assert.True(handDrawn.enabled);
        Frames(1);
        Assert.False(handDrawn.enabled);
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void HeatVisionTriggerTogglesWithAWaveThatGrowsFasterAsItGoes()
    {
        var heatVision = new HeatVision();
        heatVision.enabled.value = false;
        var trigger = Volume(heatVision).gameObject.AddComponent<HeatVisionTrigger>();
        Serialize(trigger, "key", KeyCode.H);

        Frames(1, KeyCode.H);
        Assert.True(heatVision.enabled);
        Assert.Equal(2.5f, heatVision.WaveDistance.value);
        var steps = Enumerable.Range(0, 3).Select(_ => { var before = heatVision.WaveDistance.value; Frames(1); return heatVision.WaveDistance.value - before; }).ToList();
        // Each frame's step must exceed both the 2.5 start and the step before it, so the wave
        // speeds up rather than growing by a set amount.
        Assert.True(steps[0] > 2.5f && steps[1] > steps[0] && steps[2] > steps[1]);
        Frames(1, KeyCode.H);
        Assert.False(heatVision.enabled);

        // Without the boot-up animation the wave is at infinity at once and stays there.
        Serialize(trigger, "bootUpAnimation", false);
        // H was held in the frame before, so a frame without it is needed for the next H to count
        // as a new press.
        Frames(1);
        Frames(1, KeyCode.H);
        Frames(2);
        Assert.True(heatVision.enabled);
        Assert.Equal(float.PositiveInfinity, heatVision.WaveDistance.value);
    }
}
