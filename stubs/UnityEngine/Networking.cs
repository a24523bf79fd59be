// Stand-in of the Unity engine (not the engine): the low-level network transport, carried over real TCP
// sockets. Each message travels as a frame: its length, its channel, its bytes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;

namespace UnityEngine.Networking
{
    public enum QosType { Reliable, Unreliable }

    public enum NetworkEventType { DataEvent, ConnectEvent, DisconnectEvent, Nothing }

    public enum NetworkError : byte { Ok, WrongHost, WrongConnection, Timeout = 6, MessageToLong = 7, DNSFailure = 11 }

    public class ConnectionConfig
    {
        int channels;
        /// <summary>
        /// The QosType is ignored: every channel goes over the same TCP stream, so Unreliable
        /// messages still arrive in order and are never dropped, unlike Unity's unreliable
        /// channels.
        /// </summary>
        public byte AddChannel(QosType type) => (byte)channels++;
    }

    public class HostTopology
    {
        internal int max;
        public HostTopology(ConnectionConfig config, int maxDefaultConnections) { max = maxDefaultConnections; }
    }

    public struct NetworkPlayer
    {
        public string ipAddress;
    }

    public static class Network
    {
        // This machine's first IPv4 address that is not loopback.
        public static NetworkPlayer player => new NetworkPlayer
        {
            ipAddress = NetworkInterface.GetAllNetworkInterfaces().SelectMany(n => n.GetIPProperties().UnicastAddresses)
                .Select(u => u.Address).FirstOrDefault(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a))?.ToString() ?? "127.0.0.1"
        };
    }

    public static class NetworkTransport
    {
        class Conn
        {
            public int host, id;
            public TcpClient tcp;
            public bool closed;
        }

        class Host
        {
            public TcpListener listener;
            public int next = 1, max;
            public Dictionary<int, Conn> conns = new Dictionary<int, Conn>();
        }

        struct Event
        {
            public NetworkEventType type;
            public int host, conn, channel;
            public byte[] data;
            public NetworkError error;
        }

        static readonly object sync = new object();
        static List<Host> hosts = new List<Host>();
        static Queue<Event> events = new Queue<Event>();

        /// <summary>
        /// Does nothing in this stub, and hosts work whether or not it was called, unlike Unity,
        /// which requires Init before any other NetworkTransport call.
        /// </summary>
        public static void Init() { }

        // A port above 0 is listened on; connection ids count from 1 per host. -1 when the port is taken.
        public static int AddHost(HostTopology topology, int port, string ip = null)
        {
            Host h = new Host { max = topology.max };
            if (port > 0)
            {
                try
                {
                    // The ip argument is ignored and every interface is listened on, unlike Unity,
                    // which binds to the given address when one is passed.
                    h.listener = new TcpListener(IPAddress.Any, port);
                    h.listener.Start();
                }
                catch (Exception) { return -1; }
                new Thread(() => Accept(h)) { IsBackground = true }.Start();
            }
            lock (sync)
            {
                hosts.Add(h);
                return hosts.Count - 1;
            }
        }

        /// <summary>
        /// Opens a plain TCP host with the same length-and-channel frames as AddHost, so WebSocket
        /// clients cannot connect, unlike Unity's WebSocket host.
        /// </summary>
        public static int AddWebsocketHost(HostTopology topology, int port, string ip) => AddHost(topology, port, ip);

        static void Accept(Host h)
        {
            while (true)
            {
                TcpClient tcp;
                try { tcp = h.listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                Conn c;
                lock (sync)
                {
                    if (!hosts.Contains(h) || h.conns.Count >= h.max)
                    {
                        tcp.Close();
                        continue;
                    }
                    c = new Conn { host = hosts.IndexOf(h), id = h.next++, tcp = tcp };
                    h.conns[c.id] = c;
                    events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, host = c.host, conn = c.id });
                }
                new Thread(() => Read(c)) { IsBackground = true }.Start();
            }
        }

        // Returns at once; a ConnectEvent follows, or a DisconnectEvent when nobody answers.
        public static int Connect(int hostId, string address, int port, int exceptionConnectionId, out byte error)
        {
            IPAddress[] addresses;
            try { addresses = Dns.GetHostAddresses(address); }
            catch (Exception)
            {
                error = (byte)NetworkError.DNSFailure;
                return 0;
            }
            Conn c;
            lock (sync)
            {
                if (hostId < 0 || hostId >= hosts.Count)
                {
                    error = (byte)NetworkError.WrongHost;
                    return 0;
                }
                c = new Conn { host = hostId, id = hosts[hostId].next++, tcp = new TcpClient() };
                hosts[hostId].conns[c.id] = c;
            }
            new Thread(() =>
            {
                try { c.tcp.Connect(addresses, port); }
                catch (Exception)
                {
                    Lost(c, NetworkError.Timeout);
                    return;
                }
                lock (sync)
                {
                    if (c.closed) return;
                    events.Enqueue(new Event { type = NetworkEventType.ConnectEvent, host = c.host, conn = c.id });
                }
                Read(c);
            }) { IsBackground = true }.Start();
            error = 0;
            return c.id;
        }

        static void Read(Conn c)
        {
            try
            {
                NetworkStream s = c.tcp.GetStream();
                byte[] head = new byte[5];
                while (true)
                {
                    Fill(s, head);
                    byte[] data = new byte[BitConverter.ToInt32(head, 0)];
                    Fill(s, data);
                    lock (sync)
                    {
                        if (c.closed) return;
                        events.Enqueue(new Event { type = NetworkEventType.DataEvent, host = c.host, conn = c.id, channel = head[4], data = data });
                    }
                }
            }
            catch (Exception) { Lost(c, NetworkError.Ok); }
        }

        static void Fill(NetworkStream s, byte[] b)
        {
            for (int n = 0; n < b.Length;)
            {
                int r = s.Read(b, n, b.Length - n);
                if (r <= 0) throw new IOException("closed");
                n += r;
            }
        }

        // Closes the connection once and tells this end.
        static void Lost(Conn c, NetworkError error)
        {
            lock (sync)
            {
                if (c.closed) return;
                c.closed = true;
                c.tcp.Close();
                hosts[c.host].conns.Remove(c.id);
                events.Enqueue(new Event { type = NetworkEventType.DisconnectEvent, host = c.host, conn = c.id, error = error });
            }
        }

        static Conn Find(int hostId, int connectionId, out byte error)
        {
            lock (sync)
            {
                Conn c = null;
                error = (byte)(hostId < 0 || hostId >= hosts.Count ? NetworkError.WrongHost
                    : hosts[hostId].conns.TryGetValue(connectionId, out c) && c.tcp.Connected ? NetworkError.Ok : NetworkError.WrongConnection);
                return error == 0 ? c : null;
            }
        }

        public static bool Send(int hostId, int connectionId, int channelId, byte[] buffer, int size, out byte error)
        {
            Conn c = Find(hostId, connectionId, out error);
            if (c == null) return false;
            byte[] frame = new byte[size + 5];
            BitConverter.GetBytes(size).CopyTo(frame, 0);
            frame[4] = (byte)channelId;
            Array.Copy(buffer, 0, frame, 5, size);
            try
            {
                lock (c) c.tcp.GetStream().Write(frame, 0, frame.Length);
            }
            catch (Exception) { Lost(c, NetworkError.Ok); }
            return true;
        }

        // One event a call, from any host.
        public static NetworkEventType Receive(out int hostId, out int connectionId, out int channelId, byte[] buffer, int bufferSize, out int receivedSize, out byte error)
        {
            lock (sync)
            {
                hostId = connectionId = channelId = receivedSize = 0;
                error = 0;
                if (events.Count == 0) return NetworkEventType.Nothing;
                Event e = events.Dequeue();
                hostId = e.host;
                connectionId = e.conn;
                channelId = e.channel;
                error = (byte)e.error;
                if (e.data != null && e.data.Length > bufferSize) error = (byte)NetworkError.MessageToLong;
                else if (e.data != null)
                {
                    Array.Copy(e.data, buffer, e.data.Length);
                    receivedSize = e.data.Length;
                }
                return e.type;
            }
        }

        // Both ends then see a DisconnectEvent.
        public static bool Disconnect(int hostId, int connectionId, out byte error)
        {
            Conn c;
            lock (sync)
            {
                c = hostId >= 0 && hostId < hosts.Count && hosts[hostId].conns.TryGetValue(connectionId, out c) ? c : null;
            }
            error = (byte)(c == null ? NetworkError.WrongConnection : NetworkError.Ok);
            if (c != null) Lost(c, NetworkError.Ok);
            return c != null;
        }

        public static void Shutdown()
        {
            lock (sync)
            {
                foreach (Host h in hosts)
                {
                    h.listener?.Stop();
                    foreach (Conn c in h.conns.Values)
                    {
                        c.closed = true;
                        c.tcp.Close();
                    }
                }
                hosts.Clear();
                events.Clear();
            }
        }
    }
}
