// Stand-in of the Unity engine: renderers, the camera, particles, sound, gizmos and the
// application, kept as plain records that the host can print.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class SpriteRenderer : Behaviour
    {
        public Sprite sprite;
        internal bool visible;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float aspect = 16f / 9f;

        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();

        /// <summary>Follows the virtual camera's target and sends OnBecameInvisible to each object
        /// whose renderer has left the view.</summary>
        internal static void Step()
        {
            Camera cam = main;
            if (cam == null) return;
            foreach (GameObject o in Engine.objects.ToArray())
            {
                var vcam = o.GetComponent<Cinemachine.CinemachineVirtualCamera>();
                if (o.activeInHierarchy && vcam != null && vcam.Follow != null)
                {
                    Vector3 target = vcam.Follow.position;
                    cam.transform.position = new Vector3(target.x, target.y, cam.transform.position.z);
                }
            }
            foreach (GameObject o in Engine.objects.ToArray())
            {
                var r = o.GetComponent<SpriteRenderer>();
                if (r == null || !o.activeInHierarchy) continue;
                Vector3 d = o.transform.position - cam.transform.position;
                bool inView = Mathf.Abs(d.x) <= cam.orthographicSize * cam.aspect && Mathf.Abs(d.y) <= cam.orthographicSize;
                if (r.visible && !inView) o.SendMessage("OnBecameInvisible", null, false);
                r.visible = inView;
            }
        }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets a flag that nothing here clears, so isPlaying stays true once played, unlike
        /// Unity, where a finished system stops playing.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = (float)lengthSamples / frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Only sets a flag: no sound plays and isPlaying stays true after the clip's length,
        /// unlike Unity, where it turns false when a non-looping clip ends.
        /// </summary>
        public void Play() => isPlaying = true;
    }

    public static class Gizmos
    {
        /// <summary>Every shape drawn: its kind, colour, centre or origin, and size, radius or ray.</summary>
        public static readonly List<(string shape, Color color, Vector3 at, Vector3 size)> drawn = new List<(string, Color, Vector3, Vector3)>();
        public static Color color = Color.white;
        public static void DrawWireSphere(Vector3 center, float radius) => drawn.Add(("sphere", color, center, new Vector3(radius, radius, radius)));
        public static void DrawWireCube(Vector3 center, Vector3 size) => drawn.Add(("cube", color, center, size));
        public static void DrawRay(Vector3 from, Vector3 direction) => drawn.Add(("ray", color, from, direction));
    }

    public static class Debug
    {
        public static void Log(object message) => System.Console.Error.WriteLine(message);
        public static void LogError(object message) => System.Console.Error.WriteLine("Error: " + message);
        public static void LogException(System.Exception e) => System.Console.Error.WriteLine(e);
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Application
    {
        public static void Quit() => Engine.Running = false;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };

        /// <summary>Loads the scene at the end of the frame.</summary>
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }
}

namespace TMPro
{
    public class TMP_FontAsset : UnityEngine.Object { }

    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
        public TMP_FontAsset font;
    }
}

namespace Cinemachine
{
    public class CinemachineBasicMultiChannelPerlin : UnityEngine.Behaviour
    {
        public float m_AmplitudeGain;
    }

    public class CinemachineVirtualCamera : UnityEngine.Behaviour
    {
        public UnityEngine.Transform Follow;
        public T GetCinemachineComponent<T>() where T : UnityEngine.Component => GetComponent<T>();
    }
}
