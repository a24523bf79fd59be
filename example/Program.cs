// Starts the game: `dotnet run --project example -- DIR`, with DIR as Application.dataPath (default
// Game_Data in the current folder), then reads typed commands, one a line.
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        Host.realtime = true;
        Host.Start(Path.GetFullPath(args.Length > 0 ? args[0] : "Game_Data"));
        BlockingCollection<string> lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = System.Console.ReadLine()) != null) lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();
        while (!Host.quit && !lines.IsCompleted)
        {
            if (!lines.TryTake(out string line)) Host.Frame();
            else
            {
                try { Host.Command(line, System.Console.Out); }
                catch (System.Exception e) { System.Console.WriteLine("error: " + (e.InnerException ?? e).Message); }
            }
        }
    }
}
