/*
 * Fills a whole byte buffer from a network stream by looping over partial reads, in blocking and
 * awaitable forms.
 */
using System.IO;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Liquid
{
    public static class NetworkStreamExt
    {
         public static void ReadExact(this NetworkStream stream, byte[] buffer)
        {
            int totalRead = 0;
            // Each pass asks only for the unfilled tail. A zero return means the peer closed
            // early, which is reported as EndOfStreamException instead of looping forever.
            while (totalRead < buffer.Length)
            {
                int read = stream.Read(buffer, totalRead, buffer.Length - totalRead);
                if (read == 0)
                    throw new EndOfStreamException();
                totalRead += read;
            }
        }

        public static async Task ReadExactAsync(this NetworkStream stream, byte[] buffer)
        {
            int totalRead = 0;
            while (totalRead < buffer.Length)
            {
                int read = await stream.ReadAsync(buffer, totalRead, buffer.Length - totalRead);
                if (read == 0)
                    throw new EndOfStreamException();
                totalRead += read;
            }
        }
    }
}
