/*
 * Queries a host's daytime service on TCP port 13, reads the whole reply and parses a
 * space-separated line into a DateTime. It returns InvalidTime for empty, short or unmarked
 * replies and on any exception.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

public sealed class TcpTimeQuery : TimeQuery
{
    public TcpTimeQuery(string host, int timeout, ManualResetEvent completedEvent)
        : base(host, timeout, completedEvent)
    {
    }

    protected override DateTime QueryServer()
    {
        try
        {
            var client = new TcpClient(Host, 13);
            client.ReceiveTimeout = Timeout;
            client.SendTimeout = Timeout;

            string response;
            using (var reader = new StreamReader(client.GetStream()))
            {
                response = reader.ReadToEnd();
            }

            if (string.IsNullOrEmpty(response))
            {
                return InvalidTime;
            }

            string[] fields = response.Split(' ');
            if (fields.Length < 6)
            {
                return InvalidTime;
            }

            // The sixth field must equal the marker text, otherwise the reply is rejected.
            if (fields[5] != "time-source-marker")
            {
                return InvalidTime;
            }

            string[] dateParts = fields[1].Split('-');
            string[] timeParts = fields[2].Split(':');
            // The date field is split on '-' into year, month and day, with the year offset by
            // 2000, and the time field on ':' into hour, minute and second. Bad numbers throw and
            // fall through to InvalidTime.
            return new DateTime(
                Convert.ToInt32(dateParts[0]) + 2000,
                Convert.ToInt32(dateParts[1]),
                Convert.ToInt32(dateParts[2]),
                Convert.ToInt32(timeParts[0]),
                Convert.ToInt32(timeParts[1]),
                Convert.ToInt32(timeParts[2]));
        }
        catch (Exception)
        {
            return InvalidTime;
        }
    }
}
