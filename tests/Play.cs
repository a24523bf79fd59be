// One game world for a test, started as the example program starts it, in a data folder of its own.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

public class Play : IDisposable
{
    public readonly string dir = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));

    public Play() => Host.Start(dir);

    public void Dispose()
    {
        EngineLoop.Reset();
        Directory.Delete(dir, true);
    }

    public void Restart() => Host.Start(dir);

    public static string Run(params string[] lines)
    {
        StringWriter output = new StringWriter();
        foreach (string line in lines) Host.Command(line, output);
        return output.ToString();
    }

    public static T Live<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();

    public static PLAYER_PlayerControl Player => Live<PLAYER_PlayerControl>();

    // A new game, its intro ended with a key (which does nothing else).
    public static PLAYER_PlayerControl NewGame()
    {
        Run("call MENU_Control togglenewgame", "call MENU_Control startgame new", "frames 2", "key H");
        return Player;
    }

    // Puts the player on the ship's floor at (x, z), turned by yaw, and lets the boots take hold.
    public static void Stand(float x, float z, float yaw)
    {
        PLAYER_PlayerControl p = Player;
        p.transform.position = new Vector3(x, 1.38f, z);
        p.transform.rotation = Quaternion.Euler(0, yaw, 0);
        p.GetComponent<Rigidbody>().velocity = Vector3.zero;
        Run("frames 2");
    }

    public static bool Noted(string text) => Player.notifications.Any(n => n != null && n.Contains(text));

    // Runs frames until the condition holds, for what arrives over the network.
    public static bool Until(Func<bool> condition, int seconds = 10)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            Host.Frame();
            System.Threading.Thread.Sleep(2);
        }
        return true;
    }
}
