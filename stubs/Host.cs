// Stand-in for the Unity player's frame loop, the host's part that the engine would play: the
// caller steps frames with the keys held during each.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        /// <summary>
        /// Steps one frame of the given real time: keys pressed or released since the last frame are
        /// seen for this frame, Start runs once and then Update on each active behaviour, and the
        /// coroutines waiting from earlier frames resume.
        /// </summary>
        public static void Frame(float seconds, params KeyCode[] held)
        {
            Application.isPlaying = true;
            Input.heldBefore = Input.held;
            Input.held = new HashSet<KeyCode>(held);
            Time.realTicks += Time.Ticks(seconds);
            Time.deltaTime = seconds * Time.timeScale;
            var waiting = Coroutine.running.ToList();

            foreach (var behaviour in Behaviours().Where(behaviour => !behaviour.started))
            {
                behaviour.started = true;
                Call(behaviour, "Start");
            }
            foreach (var behaviour in Behaviours())
                Call(behaviour, "Update");
            foreach (var coroutine in waiting)
                coroutine.Resume();
        }

        /// <summary>
        /// Empties the scene and puts time, keys and play mode back as at launch.
        /// </summary>
        public static void Reset()
        {
            GameObject.all.Clear();
            Coroutine.running.Clear();
            Input.held.Clear();
            Input.heldBefore.Clear();
            Time.timeScale = 1f;
            Time.deltaTime = 0f;
            Application.isPlaying = false;
        }

        static List<MonoBehaviour> Behaviours() => GameObject.all.Where(gameObject => gameObject.activeSelf)
            .SelectMany(gameObject => gameObject.components).OfType<MonoBehaviour>().Where(behaviour => behaviour.enabled).ToList();

        static void Call(MonoBehaviour behaviour, string method) =>
            behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(behaviour, null);
    }
}
