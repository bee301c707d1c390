/*
 * Plain value struct holding round-trip time, last and signal round-trip times, and current and
 * last throughput.
 */
using UI.Interfaces;

namespace Liquid
{
    public struct NetworkQuality
    {
        public double rtt;
        public double last_rtt;
        public double signal_rtt;
        public double throughput;
        public double last_throughput;
    }
}
