/*
 * Runs a fake daytime server on TCP port 13 or a fake NTP server on UDP port 123 on the loopback
 * address, each answering from a background task. The tests check that TcpTimeQuery and
 * SntpTimeQuery turn the reply into ServerTime. Accept(null) is called on the test thread and the
 * assertions follow at once, so the query is expected to have its Result when Accept returns.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace DorsaTia.Tests
{
    /// <summary>
    /// Each test answers one query from a listener on this machine (daytime port 13, NTP port 123),
    /// then closes it.
    /// </summary>
    public class CoreTimeQueryTests
    {
        /// <summary>
        /// Both fake servers build their replies from this time, so the parsed result can be
        /// compared exactly.
        /// </summary>
        private static readonly DateTime ServerTime = new DateTime(2024, 5, 1, 12, 30, 45);

        [Fact]
        public void TcpTimeQueryReadsTheDaytimeReply()
        {
            var listener = new TcpListener(IPAddress.Loopback, 13);
            listener.Start();
            try
            {
                Task.Run(() =>
                {
                    using (var client = listener.AcceptTcpClient())
                    {
                        // The query is expected to read the date and time fields of this daytime
                        // line and produce ServerTime.
                        var reply = Encoding.ASCII.GetBytes("60431 24-05-01 12:30:45 50 0 time-source-marker *\n");
                        client.GetStream().Write(reply, 0, reply.Length);
                    }
                });
                var query = new TcpTimeQuery("127.0.0.1", 2000, new ManualResetEvent(false));

                query.Accept(null);

                Assert.Equal(ServerTime, query.Result);
                // WaitOne(0) checks, without blocking, that the query signalled its completion
                // event.
                Assert.True(query.CompletedEvent.WaitOne(0));
            }
            finally
            {
                // Stopping the listener in finally frees port 13 even when an assertion fails.
                listener.Stop();
            }
        }

        [Fact]
        public void SntpTimeQueryReadsTheTransmitTimestamp()
        {
            using (var server = new UdpClient(new IPEndPoint(IPAddress.Loopback, 123)))
            {
                byte[] request = null;
                Task.Run(() =>
                {
                    var client = new IPEndPoint(IPAddress.Any, 0);
                    request = server.Receive(ref client);
                    var reply = new byte[48];
                    // Seconds since the NTP epoch, cut to 32 bits.
                    var seconds = BitConverter.GetBytes((uint)(ServerTime - new DateTime(1900, 1, 1)).TotalSeconds);
                    // BitConverter gives little-endian bytes on a little-endian machine; reversing
                    // them gives the big-endian order NTP uses, copied to offset 40 of the 48-byte
                    // reply.
                    Array.Reverse(seconds);
                    seconds.CopyTo(reply, 40);
                    server.Send(reply, reply.Length, client);
                });
                var query = new SntpTimeQuery("127.0.0.1", 2000, new ManualResetEvent(false));

                query.Accept(null);

                Assert.Equal(ServerTime, query.Result);
                // The first byte of the query's request is checked too, so the request as well as
                // the reply parsing is pinned.
                Assert.Equal(27, request[0]);
            }
        }
    }
}
