// Stand-in of the Unity engine (not the engine): time, input, screen, settings, GUI, rendering and audio
// components, each holding its state so the host can read it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime = 1f / 60f;
        public static float time;
        public static float fixedDeltaTime = 0.02f;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.Error.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        public static string dataPath;
        /// <summary>
        /// Always false in this stub; Unity gives true when running inside the Editor.
        /// </summary>
        public static bool isEditor => false;
        public static event Action quitting;
        /// <summary>
        /// Only raises quitting in this stub; a Unity player also shuts the application down.
        /// </summary>
        public static void Quit() => quitting?.Invoke();
    }

    public struct Resolution
    {
        public int width, height;
    }

    public struct DisplayInfo { }

    // A virtual display: its modes list 1280x720 twice in a row (two refresh rates), as displays do.
    public static class Screen
    {
        public static int width = 1024, height = 768;
        public static bool fullScreen;
        public static Vector2Int mainWindowPosition = new Vector2Int(448, 156);
        public static DisplayInfo mainWindowDisplayInfo => new DisplayInfo();
        static Resolution? asked;

        public static Resolution[] resolutions => new[] { (1024, 768), (1280, 720), (1280, 720), (1600, 900), (1920, 1080) }
            .Select(m => new Resolution { width = m.Item1, height = m.Item2 }).ToArray();

        // As in Unity, the switch happens when the frame ends.
        public static void SetResolution(int w, int h, bool full)
        {
            asked = new Resolution { width = w, height = h };
            fullScreen = full;
        }

        internal static void Apply()
        {
            if (asked == null) return;
            width = asked.Value.width;
            height = asked.Value.height;
            asked = null;
        }

        /// <summary>
        /// The display argument is ignored and the position is set at once, unlike Unity, which
        /// moves the window asynchronously onto the given display.
        /// </summary>
        public static void MoveMainWindowTo(in DisplayInfo display, Vector2Int position) => mainWindowPosition = position;
    }

    public enum ShadowResolution { Low, Medium, High, VeryHigh }

    public static class QualitySettings
    {
        public static float shadowDistance;
        public static int vSyncCount, masterTextureLimit, antiAliasing;
        public static ShadowResolution shadowResolution;
    }

    public static class RenderSettings
    {
        public static float ambientIntensity;
    }

    public enum CursorLockMode { None, Locked }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public enum KeyCode
    {
        A, B, C, D, E, F, G, H, L, O, P, Q, R, S, T, W, Space, Return, Escape, Tab,
        LeftShift, LeftControl, LeftAlt, UpArrow, DownArrow, Mouse0, Mouse1, Mouse2
    }

    // Fed by the host for each frame.
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static HashSet<KeyCode> release = new HashSet<KeyCode>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        public static Vector3 mousePosition;

        public static void Press(KeyCode k)
        {
            if (held.Add(k)) down.Add(k);
        }
        // The key comes up on the next frame.
        public static void Release(KeyCode k) => release.Add(k);
        public static void SetAxis(string name, float value) => axes[name] = value;

        internal static void Next()
        {
            down.Clear();
            up.Clear();
            axes.Clear();
            foreach (KeyCode k in release)
                if (held.Remove(k)) up.Add(k);
            release.Clear();
        }

        internal static void Reset()
        {
            Next();
            held.Clear();
            up.Clear();
        }

        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyDown(string name) => GetKeyDown(Enum.Parse<KeyCode>(name, true));
        public static bool GetMouseButton(int b) => GetKey(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonDown(int b) => GetKeyDown(KeyCode.Mouse0 + b);
        public static bool GetMouseButtonUp(int b) => up.Contains(KeyCode.Mouse0 + b);
        public static float GetAxis(string name) => axes.TryGetValue(name, out float v) ? v : 0;
        public static bool anyKeyDown => down.Count > 0;
    }

    // What OnGUI draws is recorded for the frame, so the host can print the labels.
    public static class GUI
    {
        public static List<string> labels = new List<string>();
        public static void Label(Rect position, string text) => labels.Add(text);
        /// <summary>
        /// Draws nothing in this stub, unlike Unity, which draws the texture.
        /// </summary>
        public static void DrawTexture(Rect position, Texture image) { }
    }

    public class Texture : Object { }
    public class Sprite : Object { }

    public class Material : Object
    {
        public Color color;
    }

    public class MeshRenderer : Component
    {
        public Material material;
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
    }

    public class Light : Behaviour { }

    // Remembers which clip plays.
    public class Animation : Behaviour
    {
        public string playing;
        /// <summary>
        /// Always returns true and only records the name, whereas Unity returns false when the
        /// component has no clip of that name.
        /// </summary>
        public bool Play(string clip)
        {
            playing = clip;
            return true;
        }
        public void Stop(string clip)
        {
            if (playing == clip) playing = null;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    // Plays while its clip lasts.
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1, pitch = 1;
        float end = -1;
        public void Play() => end = Time.time + (clip == null ? 0 : clip.length);
        public bool isPlaying => Time.time < end;
    }
}

namespace UnityEngine.Audio
{
    // The namespace MENU_Control imports; no member of it is called.
    public class AudioMixer : Object { }
}
