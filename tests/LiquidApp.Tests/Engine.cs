using System;
using System.Collections.Generic;
using System.Globalization;
using Liquid;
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
