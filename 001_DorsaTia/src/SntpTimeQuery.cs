/*
 * Queries a host for the time with a single SNTP request over UDP and converts the server's
 * transmit timestamp to a DateTime, returning InvalidTime on any exception.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

public sealed class SntpTimeQuery : TimeQuery
{
    public SntpTimeQuery(string host, int timeout, ManualResetEvent completedEvent)
        : base(host, timeout, completedEvent)
    {
    }

    protected override DateTime QueryServer()
    {
        try
        {
            var ntpData = new byte[48];
            // First byte 27 (0x1B) sets leap indicator 0, version 3 and mode 3 (client).
            ntpData[0] = 27;

            IPAddress[] addresses = Dns.GetHostEntry(Host).AddressList;
            var endPoint = new IPEndPoint(addresses[0], 123);
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.ReceiveTimeout = Timeout;
            socket.Connect(endPoint);
            socket.Send(ntpData);
            socket.Receive(ntpData);
            socket.Close();

            ulong seconds = BitConverter.ToUInt32(ntpData, 40);
            ulong fraction = BitConverter.ToUInt32(ntpData, 44);
            seconds = SwapEndianness(seconds);
            fraction = SwapEndianness(fraction);

            // The fraction is a 32-bit share of a second, so 0x80000000 gives 2147483648 * 1000 /
            // 4294967296 = 500 ms.
            ulong milliseconds = seconds * 1000ul + fraction * 1000ul / 4294967296ul;
            return new DateTime(1900, 1, 1).AddMilliseconds((long)milliseconds);
        }
        catch (Exception)
        {
            return InvalidTime;
        }
    }

    /// <summary>
    /// Reverses the four low bytes, so 0x11223344 becomes 0x44332211, because NTP fields are
    /// big-endian.
    /// </summary>
    private static uint SwapEndianness(ulong value)
    {
        return (uint)(((value & 0x000000ff) << 24)
                      + ((value & 0x0000ff00) << 8)
                      + ((value & 0x00ff0000) >> 8)
                      + ((value & 0xff000000) >> 24));
    }
}
