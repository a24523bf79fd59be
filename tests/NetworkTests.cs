// Host and join over the loopback transport: a host in the test, clients either speaking the
// transport's frames themselves or as a second process of the example.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

public class NetworkTests : Play
{
    static NETWORK_Control Net => Live<NETWORK_Control>();

    // A client that sends and reads the transport's frames: length, channel, UTF-16 text.
    class Peer : IDisposable
    {
        /// <summary>
        /// Connects as soon as it is made, to local port 27401, where a game started with NewGame
        /// listens.
        /// </summary>
        readonly TcpClient tcp = new TcpClient("127.0.0.1", 27401);
        /// <summary>
        /// The reader thread fills got while the test thread reads it, so every use takes a lock on
        /// it.
        /// </summary>
        public readonly List<string> got = new List<string>();
        /// <summary>
        /// Set once the reader stops, which happens when the host closes the connection or any read
        /// fails.
        /// </summary>
        public bool closed;

        public Peer()
        {
            new Thread(() =>
            {
                NetworkStream s = tcp.GetStream();
                // Each frame starts with 5 bytes: a 4-byte payload length read with BitConverter
                // and one channel byte that this reader ignores.
                byte[] head = new byte[5];
                try
                {
                    while (true)
                    {
                        Fill(s, head);
                        // The length counts only the UTF-16 payload bytes, not the header.
                        byte[] data = new byte[BitConverter.ToInt32(head, 0)];
                        Fill(s, data);
                        lock (got) got.Add(Encoding.Unicode.GetString(data));
                    }
                }
                catch (Exception) { closed = true; }
            }) { IsBackground = true }.Start();
        }

        static void Fill(NetworkStream s, byte[] b)
        {
            // One Read may return fewer bytes than asked for, so the loop repeats until the buffer
            // is full. A return of 0 means the far end closed and is turned into an exception,
            // which stops the reader.
            for (int n = 0; n < b.Length;)
            {
                int r = s.Read(b, n, b.Length - n);
                if (r <= 0) throw new IOException();
                n += r;
            }
        }

        public void Send(string message)
        {
            byte[] data = Encoding.Unicode.GetBytes(message);
            // Writes the length of the encoded text, channel 0, then the text. For example, "AB"
            // becomes length 4, byte 0 and four text bytes.
            tcp.GetStream().Write(BitConverter.GetBytes(data.Length).Concat(new byte[] { 0 }).Concat(data).ToArray());
        }

        public bool Has(string start)
        {
            // Matches by prefix, so a check such as "ASKNAME|" + id also checks the id that
            // follows.
            lock (got) return got.Any(m => m.StartsWith(start));
        }

        public void Dispose() => tcp.Close();
    }

    static void Say(string text) => Run("key Return", "call PLAYER_PlayerControl updtexting " + text, "key Return");

    /// <summary>
    /// Follows the handshake step by step. It waits for ALLOWJO and expects ASKNAME with the
    /// transport id the host gave. It answers SETNAME with that id, the name and a start position,
    /// then waits for the player list GETPLAY.
    /// </summary>
    static Peer Join(string name, int id)
    {
        Peer peer = new Peer();
        Assert.True(Until(() => peer.Has("ALLOWJO")));
        Assert.True(peer.Has("ASKNAME|" + id));
        peer.Send("SETNAME|" + id + "|" + name + "|0.00|1.38|5.00");
        Assert.True(Until(() => peer.Has("GETPLAY")));
        return peer;
    }

    [Fact]
    public void EachClientIsAddressedByItsTransportId()
    {
        NewGame();
        using Peer ben = new Peer(); // Ben is still joining while Ann joins
        // Ben connects first and so gets id 1, but he sends no name yet. Ann connects second and
        // is therefore id 2.
        Assert.True(Until(() => ben.Has("ALLOWJO")));
        using Peer ann = Join("Ann", 2);
        Assert.True(ann.Has("WELCOME"));
        // Ann's list has no placeholder entry for the half-joined Ben.
        Assert.DoesNotContain("Temporary", ann.got.First(m => m.StartsWith("GETPLAY")));
        ben.Send("SETNAME|1|Ben|0.00|1.38|5.00");
        Assert.True(Until(() => ann.Has("HASCONN|1|Ben") && ben.Has("GETPLAY")));
        Assert.False(ben.Has("HASCONN|2")); // Ann comes in his player list
        Assert.True(ben.Has("GETPLAY|3|0|Default   (Host)|"));
        // Ben's list carries each client's id, name and position, ordered 1 then 2.
        Assert.Contains("|1|Ben|0.00|1.38|5.00|2|Ann|", ben.got.First(m => m.StartsWith("GETPLAY")));
        // On the host, each named client has one body under LIST-Players.
        Assert.Equal(2, GameObject.Find("LIST-Players").transform.Cast<Transform>().Count(t => t.name == "BODY(Clone)"));
        Assert.Contains("2 <-> Ann", Run("show"));

        // The two poses are sent back to back and may arrive in one read. Both must still be
        // handled.
        ann.Send("UPPOSPL|2|1.00|1.38|5.00|0|0|0|0");
        ann.Send("UPPOSPL|2|2.00|1.38|5.00|0|0|0|0");
        Thread.Sleep(500);
        Host.Frame(); // all that has arrived is handled in one frame
        Assert.True(Noted("rec from client:UPPOSPL|2|1.00") && Noted("rec from client:UPPOSPL|2|2.00"));

        Run("call PLAYER_PlayerControl keycontrol exit"); // a new server starts with nobody in it
        NewGame();
        // The new server has no clients and counts only the host, so the first joiner gets id 1
        // again.
        Assert.Empty(Net.clients);
        Assert.Equal(1, Net.nrplayers);
        using Peer cid = Join("Cid", 1);
    }

    [Fact]
    public void ChatIsPassedOnPrivateMessagesReachTheirPlayerAndKickAndBanDisconnect()
    {
        NewGame();
        using Peer ann = Join("Ann", 1);
        using Peer ben = Join("Ben", 2);
        // Public chat from Ann goes to Ben and is noted on the host, but is not echoed to Ann.
        ann.Send("PUBPCHA|Ann|hey");
        Assert.True(Until(() => ben.Has("PUBPCHA|Ann|hey") && Noted("Ann: hey")));
        Assert.False(ann.Has("PUBPCHA|Ann|hey"));
        // Host chat reaches every client under the name Default.
        Say("hello all");
        Assert.True(Until(() => ann.Has("PUBPCHA|Default|hello all") && ben.Has("PUBPCHA|Default|hello all")));

        // A private message to Ben goes only to him. One to Default is shown on the host. One to
        // an unknown name is answered to the sender as a server chat.
        ann.Send("PRIPCHA|Ann|psst|Ben");
        ann.Send("PRIPCHA|Ann|yo|Default");
        ann.Send("PRIPCHA|Ann|who|Nobody");
        Assert.True(Until(() => ben.Has("PRIPCHA|Ann|psst") && Noted("(Private)Ann: yo") && ann.Has("SRVCHAT|No player named Nobody.")));
        Say("/pm Ann see you");
        Assert.True(Until(() => ann.Has("PRIPCHA|Default|see you")));
        Assert.False(ben.Has("PRIPCHA|Default"));

        // ban closes Ann's connection, notes the disconnect and tells the remaining clients
        // through HASDISC with her id and name.
        Say("/ban Ann");
        Assert.True(Until(() => ann.closed && Noted("Server:Player Ann disconneted from the server.") && ben.Has("HASDISC|1|Ann")));
        using Peer again = new Peer();
        Assert.True(Until(() => again.Has("ALLOWJO")));
        again.Send("SETNAME|3|Ann|0|1|5");
        again.Send("UPPOSPL|3|1.00|1.38|5.00|0|0|0|0"); // its first pose comes right after its name
        // A rejoin under the banned name is refused: its connection is closed and only Ben stays
        // in clients.
        Assert.True(Until(() => again.closed && Net.clients.Count == 1));
        // kick closes Ben's connection the same way and leaves no clients.
        Say("/kick Ben");
        Assert.True(Until(() => ben.closed && Noted("Server:Player Ben disconneted from the server.") && Net.clients.Count == 0));
        Assert.False(ben.Has("HASDISC|3") || ben.Has("UPPOSPL|3") || Noted("Temporary")); // the refused join leaves no trace
        // The bodies of both removed clients are gone from LIST-Players.
        Assert.Empty(GameObject.Find("LIST-Players").transform.Cast<Transform>());
    }

    [Fact]
    public void JoiningWhereNobodyListensEndsInTheCodesMessageAndTheMenu()
    {
        // setip with no text fills in 127.0.0.1. With no game started, nothing listens there, so
        // the join fails, the error text appears and the menu stays.
        Run("call MENU_Control togglejoin", "call MENU_Control setip", "call MENU_Control startgame join");
        Assert.Equal("127.0.0.1", Net.ipadress);
        Assert.True(Until(() => Net.neterror.text == "Disconnected from server."));
        Assert.False(Net.isstarted || Net.istryingtoconnect);
        Assert.NotNull(Live<MENU_Control>());
    }

    [Fact]
    public void ASecondGameJoinsSeesAndIsSeenChatsPingsAndLeaves()
    {
        PLAYER_PlayerControl host = NewGame();
        Stand(0, 4.8f, 0);
        string clientdir = Path.Combine(dir, "client");
        // The second game is the example program with its own data folder. It is driven by writing
        // host commands to its standard input and reading what it prints.
        ProcessStartInfo start = new ProcessStartInfo("dotnet", new[] { Path.Combine(AppContext.BaseDirectory, "Example.dll"), clientdir })
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
        };
        using Process client = Process.Start(start);
        StringBuilder output = new StringBuilder();
        // Output lines arrive on another thread, hence the lock on the builder.
        client.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
        client.BeginOutputReadLine();
        Func<string, bool> shown = text => { lock (output) return output.ToString().Contains(text); };
        void Type(params string[] lines)
        {
            foreach (string line in lines) client.StandardInput.WriteLine(line);
            client.StandardInput.Flush();
        }
        try
        {
            Type("call MENU_Control togglejoin", "call MENU_Control setip", "call MENU_Control setplayername1 Bob", "call MENU_Control startgame join");
            Assert.True(Until(() => Net.clients.Count == 1 && Net.clients.Values.First().playerName == "Bob", 30));
            Type("frames 30", "show", "objects BODY");
            // The client shows the server's welcome and the host's body at (0, 1.38, 4.80), where
            // Stand put it.
            Assert.True(Until(() => shown("Server:Welcome to the server!") && shown("BODY(Clone) (0.00, 1.38, 4.80)"), 30));
            Assert.Contains("1 <-> Bob", Run("show"));

            GameObject body = Net.clients.Values.First().body;
            Vector3 seen = body.transform.position;
            // Walking on the client moves Bob's body on the host. Walking on the host then shows
            // on the client as a z from 5.2.
            Type("down W", "frames 30", "up W");
            Assert.True(Until(() => body.transform.position.z > seen.z + 0.2f, 30));
            Run("down W", "frames 40", "up W");
            Type("frames 60", "objects BODY");
            Assert.True(Until(() => shown("BODY(Clone) (0.00, 1.38, 5.2"), 30));

            // Bob's chat typed on the client is noted on the host, and the host's reply is shown
            // on the client.
            Type("key Return", "call PLAYER_PlayerControl updtexting hi from bob", "key Return");
            Assert.True(Until(() => Noted("Bob: hi from bob"), 30));
            Say("hello bob");
            Run("key P");
            // After P, the host shows a notification that is only a number with three decimals.
            Assert.True(Until(() => host.notifications.Any(n => n != null && System.Text.RegularExpressions.Regex.IsMatch(n, @"^\d+\.\d{3}$")), 30));
            Type("frames 60", "show");
            Assert.True(Until(() => shown("Default: hello bob"), 30));

            // Leaving from the client notes the disconnect on the host and destroys Bob's body
            // there. The client, back in its menu, shows its stats.
            Type("call PLAYER_PlayerControl keycontrol exit", "frames 5", "show");
            Assert.True(Until(() => Noted("Server:Player Bob disconneted from the server.") && body == null, 30));
            Assert.True(Until(() => shown("TSdeaths: 0"), 30));

            lock (output) output.Clear(); // joining again looks like the first join
            Type("call MENU_Control togglejoin", "call MENU_Control setip", "call MENU_Control startgame join", "frames 60", "show");
            // On the rejoin the client reports one other player, and the host still holds a single
            // body.
            Assert.True(Until(() => shown("Receievd and spawned:1 players plus me."), 30));
            Assert.Single(GameObject.Find("LIST-Players").transform.Cast<Transform>());
            // quit should end the client. The finally block kills it if it is still running.
            Type("quit");
            Assert.True(client.WaitForExit(30000));
        }
        finally
        {
            if (!client.HasExited) client.Kill();
        }
    }
}
