using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;
using Liquid;
using LiquidFFI;
using UI.Interfaces;

// The tests share the engine's single-instance port, so they run one after another.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace LiquidApp.Tests
{
    /// <summary>
    /// Builds the engine bridge the way LiquidApp does at start-up.
    /// </summary>
    static class Engine
    {
        public static readonly BundleID Bundle = new BundleID { Qualifier = "com", Organization = "tests", Application = "LiquidAppTests" };

        public static Server NewServer() => new Server(Bundle, "1.0.0", "0");

        /// <summary>
        /// A server started as discovery starts it, so that client devices can reach it.
        /// </summary>
        public static Server StartedServer()
        {
            Server server = NewServer();
            server.Start();
            return server;
        }

        /// <summary>
        /// The server's events as LiquidApp handles them, with the pairing name or the peer name
        /// that they carry; the quality updates of each second are left out.
        /// </summary>
        public static Arrivals Events(Server server)
        {
            var events = new Arrivals();
            server.LiquidEvent += (_, e) => {
                string name = e.ToString().Replace("liquid_server_manager_event_type_t_", "");
                switch (e)
                {
                    case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_QualityUpdate:
                        break;
                    case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_PairRequest:
                        events.Add(name + " " + server.PendingPairingName);
                        break;
                    case liquid_server_manager_event_type_t.liquid_server_manager_event_type_t_ServicesStarted:
                        events.Add(name + " " + server.PeerName);
                        break;
                    default:
                        events.Add(name);
                        break;
                }
            };
            return events;
        }
    }

    /// <summary>
    /// Lines that arrive on any thread, taken in order.
    /// </summary>
    sealed class Arrivals
    {
        private readonly BlockingCollection<string> items = new BlockingCollection<string>();

        public void Add(string item) => items.Add(item);

        public void End() => items.CompleteAdding();

        /// <summary>
        /// The next line, waited for up to five seconds; null once they have ended.
        /// </summary>
        public string Next()
        {
            if (items.TryTake(out string item, TimeSpan.FromSeconds(5))) return item;
            if (!items.IsCompleted) throw new TimeoutException("nothing arrived");
            return null;
        }
    }

    /// <summary>
    /// Plays a client device over the engine's device protocol: answers its pings and keeps the
    /// other lines it sends. Dispose the server before its device, so that no device leaves a
    /// server that still polls.
    /// </summary>
    sealed class Device : IDisposable
    {
        public const int Protocol = 1;
        /// <summary>
        /// The stand-in's default device port.
        /// </summary>
        const int Port = 44559;
        private readonly TcpClient client = new TcpClient { NoDelay = true };
        private StreamWriter writer;

        public Arrivals Lines { get; } = new Arrivals();

        public void Hello(int protocol, string name)
        {
            client.Connect("localhost", Port);
            writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\n" };
            var reader = new StreamReader(client.GetStream());
            Send($"hello {protocol} {name}");
            Task.Run(() => {
                try
                {
                    for (string line; (line = reader.ReadLine()) != null;)
                    {
                        if (line.StartsWith("ping ")) Send("pong " + line.Substring(5));
                        else Lines.Add(line);
                    }
                }
                catch (IOException) { }
                catch (ObjectDisposedException) { }
                Lines.End();
            });
        }

        private void Send(string line)
        {
            lock (client) writer.WriteLine(line);
        }

        public void Dispose() => client.Dispose();
    }

    /// <summary>
    /// Records events raised on any thread as "name=value" and waits for them in order.
    /// </summary>
    sealed class Recorder
    {
        private readonly List<string> seen = new List<string>();
        private int cursor;

        public EventHandler<T> On<T>(string name) => (_, value) => {
            lock (seen)
            {
                seen.Add(name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture));
                System.Threading.Monitor.PulseAll(seen);
            }
        };

        /// <summary>
        /// True once the expected entries have been seen in this order after those already waited
        /// for; other entries may come between them.
        /// </summary>
        public bool WaitFor(params string[] expected)
        {
            DateTime deadline = DateTime.UtcNow.AddSeconds(5);
            lock (seen)
            {
                while (true)
                {
                    int position = cursor, found = 0;
                    while (position < seen.Count && found < expected.Length)
                    {
                        if (seen[position++] == expected[found]) found++;
                    }
                    if (found == expected.Length)
                    {
                        cursor = position;
                        return true;
                    }
                    TimeSpan left = deadline - DateTime.UtcNow;
                    if (left <= TimeSpan.Zero || !System.Threading.Monitor.Wait(seen, left)) return false;
                }
            }
        }
    }
}
