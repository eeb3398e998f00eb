// The start: plays the host's part for the comic book scripts. It builds a scene of three cameras
// under a CameraSwitcher and a volume holding all six effects with both triggers, then steps one
// frame of 0.1 s for each line of standard input, the line naming the keys held during that frame,
// and renders the volume's enabled effects on the active camera.
using System;
using System.Linq;
using System.Reflection;
using LanlaBex.ComicBook;
using LanlaBex.ComicBook.Demo;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

var switcher = new GameObject("Cameras").AddComponent<CameraSwitcher>();
for (int i = 0; i < 3; i++)
{
    var camera = new GameObject("Camera " + i).AddComponent<Camera>();
    camera.transform.parent = switcher.transform;
    switcher.Cameras.Add(camera);
}

var handDrawn = new HandDrawn();
var heatVision = new HeatVision();
handDrawn.enabled.value = heatVision.enabled.value = false;
var volume = new GameObject("Volume").AddComponent<PostProcessVolume>();
volume.profile = new PostProcessProfile
{
    settings = { new CMYKOffsetting { OffsetIntensity = { value = 2f, overrideState = true } }, new CMYKDepthOfField(),
        new CMYKMotionBlur { TimeScaleRelative = { value = true, overrideState = true } }, new HalftoneBloom(), handDrawn, heatVision }
};

// Filled as Unity's inspector fills serialized fields.
var handDrawnTrigger = volume.gameObject.AddComponent<HandDrawnTrigger>();
Serialize(handDrawnTrigger, "backgroundTextures", new[] { new Texture { name = "Paper" }, new Texture { name = "Dots" } });
Serialize(handDrawnTrigger, "timeScaleMultiplier", 0.5f);
Serialize(volume.gameObject.AddComponent<HeatVisionTrigger>(), "key", KeyCode.H);

var layer = new PostProcessLayer(volume);
for (int frame = 1; Console.ReadLine() is string line; frame++)
{
    Host.Frame(0.1f, line.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(key => Enum.Parse<KeyCode>(key, true)).ToArray());
    var active = switcher.Cameras.FindIndex(camera => camera.gameObject.activeSelf);
    Console.WriteLine($"frame {frame}: camera {active}, " +
        $"time scale {Time.timeScale}, Hand Drawn {(handDrawn.enabled ? $"on ({handDrawn.Background.value})" : "off")}, " +
        $"Heat Vision {(heatVision.enabled ? $"on (wave at {heatVision.WaveDistance.value})" : "off")}");
    foreach (var (effect, command) in layer.Render(switcher.Cameras[active], 1920, 1080))
        foreach (var blits in command.blits.Where(blit => blit.sheet != null).GroupBy(blit => blit.sheet))
            Console.WriteLine($"  {effect.GetType().Name} passes {string.Join(" ", blits.Select(blit => blit.pass))}: {blits.Key.properties}");
}

static void Serialize(object component, string field, object value) =>
    component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, value);
