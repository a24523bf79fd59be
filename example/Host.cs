// The host program's loop: runs the frames and carries out the typed commands (see the README).
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

public static class Host
{
    // Frames keep to 60 a second when set; tests run them as fast as they can.
    public static bool realtime;
    /// <summary>
    /// Set by the "quit" command, by Application.quitting through Quit, and cleared again by Start;
    /// Frames stops on it at once, and Command returns its negation, so a frame that calls
    /// Application.Quit also ends the command loop.
    /// </summary>
    public static bool quit;
    static Stopwatch clock = Stopwatch.StartNew();
    /// <summary>
    /// Target time in milliseconds on clock for the next frame; each realtime Frame moves it on by
    /// 1000/60, about 16.67 ms.
    /// </summary>
    static double due;

    // Clears the world and wakes the boot object; the main menu stands after the first frame.
    public static void Start(string dataPath)
    {
        EngineLoop.Reset();
        Application.dataPath = dataPath.Replace('\\', '/');
        Directory.CreateDirectory(dataPath);
        quit = false;
        // Removing the handler first keeps a second Start from subscribing Quit twice.
        Application.quitting -= Quit;
        Application.quitting += Quit;
        // Scene builders are registered before the boot object is built, so a scene load started
        // while booting finds its builder.
        Scenes.Register();
        EngineLoop.Build(Scenes.Boot);
        Frame();
    }

    static void Quit() => quit = true;

    public static void Frame()
    {
        if (realtime)
        {
            // If the loop fell behind, due jumps to now instead of queueing catch-up frames: due
            // 100 and elapsed 150 gives due 150 and no sleep, while elapsed 105 gives due 116.67
            // and a sleep of 11 ms.
            due = Math.Max(due + 1000.0 / 60, clock.Elapsed.TotalMilliseconds);
            // The cast truncates, and Math.Max keeps Sleep from getting a negative wait.
            System.Threading.Thread.Sleep(Math.Max(0, (int)(due - clock.Elapsed.TotalMilliseconds)));
        }
        EngineLoop.Frame();
    }

    public static void Frames(int n)
    {
        for (int i = 0; i < n && !quit; i++) Frame();
    }

    // Carries out one typed command; false on quit.
    public static bool Command(string line, TextWriter output)
    {
        // Only the first space splits, so "axis Mouse X 0.5" gives the command "axis" and the
        // argument "Mouse X 0.5"; a blank line gives the empty command.
        string[] w = line.Trim().Split(' ', 2);
        string arg = w.Length > 1 ? w[1] : string.Empty;
        switch (w[0])
        {
            case "frames":
                Frames(int.Parse(arg));
                break;
            case "key":
                // Press and release are both queued before one frame, so the key reads as down in
                // that frame and comes up on the next.
                Input.Press(Enum.Parse<KeyCode>(arg, true));
                Input.Release(Enum.Parse<KeyCode>(arg, true));
                Frame();
                break;
            case "down":
                Input.Press(Enum.Parse<KeyCode>(arg, true));
                Frame();
                break;
            case "up":
                Input.Release(Enum.Parse<KeyCode>(arg, true));
                Frame();
                break;
            case "mouse":
                string[] xy = arg.Split(' ');
                // The invariant culture makes "0.5" parse the same in every locale; no frame runs,
                // so the position is first read by the next command's frame.
                Input.mousePosition = new Vector3(float.Parse(xy[0], CultureInfo.InvariantCulture), float.Parse(xy[1], CultureInfo.InvariantCulture), 0);
                break;
            case "axis":
                // The last space splits the axis name from its value, so names may contain spaces;
                // an argument with no space gives -1, and Substring then throws.
                int cut = arg.LastIndexOf(' ');
                Input.SetAxis(arg.Substring(0, cut), float.Parse(arg.Substring(cut + 1), CultureInfo.InvariantCulture));
                Frame();
                break;
            case "call":
                Call(arg, output);
                Frame();
                break;
            case "show":
                foreach (string label in GUI.labels) output.WriteLine(label);
                foreach (Text t in UnityEngine.Object.FindObjectsOfType<Text>().Where(t => t.text != string.Empty))
                    output.WriteLine(t.name + ": " + t.text);
                break;
            case "objects":
                // Filters by name prefix; an empty argument lists every Transform.
                foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name.StartsWith(arg)))
                    output.WriteLine(t.name + " " + t.position);
                break;
            case "settings":
                output.WriteLine("resolution " + Screen.width + "x" + Screen.height + ", full screen " + Screen.fullScreen);
                output.WriteLine("window " + Screen.mainWindowPosition.x + "," + Screen.mainWindowPosition.y);
                output.WriteLine("vsync " + QualitySettings.vSyncCount + ", texture limit " + QualitySettings.masterTextureLimit
                    + ", anti-aliasing " + QualitySettings.antiAliasing + ", shadow resolution " + QualitySettings.shadowResolution);
                output.WriteLine("ambient intensity " + RenderSettings.ambientIntensity);
                output.WriteLine("music volume " + GameObject.Find("GAME-Network_SCTR_Fpsbox").GetComponent<AudioSource>().volume);
                break;
            case "quit":
                quit = true;
                break;
            case "":
                break;
            default:
                output.WriteLine("unknown command: " + w[0]);
                break;
        }
        return !quit;
    }

    // "TYPE METHOD [ARG]": the public method of the live component, as a UI control's event calls it.
    static void Call(string arg, TextWriter output)
    {
        // Splitting into at most three parts lets the value contain spaces.
        string[] w = arg.Split(' ', 3);
        // Looks the type up by full name in MENU_Control's assembly only.
        Type type = typeof(MENU_Control).Assembly.GetType(w[0]);
        UnityEngine.Object target = type == null ? null : UnityEngine.Object.FindObjectOfType(type);
        string value = w.Length > 2 ? w[2] : string.Empty;
        // Only overloads with at most one parameter count; the sort puts first the one whose count
        // matches whether a value was given, so "call T m 0.5" prefers m(float), and "call T m"
        // prefers m() but falls back to m(x) with an empty string.
        MethodInfo method = type?.GetMethods().Where(m => m.Name == (w.Length > 1 ? w[1] : string.Empty) && m.GetParameters().Length <= 1)
            .OrderBy(m => m.GetParameters().Length == (w.Length > 2 ? 1 : 0) ? 0 : 1).FirstOrDefault();
        if (target == null || method == null)
        {
            output.WriteLine("no live " + arg);
            return;
        }
        // The string value is converted to each parameter's type: "0.5" becomes a float, while an
        // empty string for a numeric parameter throws.
        object[] args = method.GetParameters().Select(p => Convert.ChangeType(value, p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
        // Exceptions from the method come back wrapped, which is why Program prints
        // InnerException.
        method.Invoke(target, args);
    }
}
