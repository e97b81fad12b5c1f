using System;
using System.Net.NetworkInformation;
using System.Threading;

public sealed class NetworkTimeService
{
    private static readonly string[] DaytimeServers = new string[]
    {
        "time-server-01.example",
        "time-server-02.example",
        "time-server-03.example",
        "time-server-04.example",
        "time-server-05.example",
        "time-server-06.example",
        "time-server-07.example",
        "time-server-08.example",
        "time-server-09.example",
        "time-server-10.example",
        "time-server-11.example",
        "time-server-12.example",
        "time-server-13.example",
        "time-server-14.example",
        "time-server-15.example",
        "time-server-16.example",
        "time-server-17.example",
        "time-server-18.example",
        "time-server-19.example",
        "time-server-20.example",
        "time-server-21.example",
        "time-server-22.example",
        "time-server-23.example",
        "time-server-24.example",
        "time-server-25.example",
        "time-server-26.example"
    };

    private static readonly string[] SntpServers = new string[]
    {
        "sntp-server-01.example",
        "sntp-server-02.example",
        "sntp-server-03.example",
        "time-server-05.example",
        "sntp-server-05.example"
    };

    public static DateTime GetNetworkTime(DateTime fallbackTime, int timeout)
    {
        if (!IsNetworkAvailable())
        {
            return fallbackTime;
        }

        int queryCount = DaytimeServers.Length + SntpServers.Length;
        var waitHandles = new WaitHandle[queryCount];
        var queries = new TimeQuery[queryCount];
        int index = -1;

        foreach (string host in DaytimeServers)
        {
            var completedEvent = new ManualResetEvent(false);
            waitHandles[++index] = completedEvent;
            var query = new TcpTimeQuery(host, timeout, completedEvent);
            queries[index] = query;
            ThreadPool.QueueUserWorkItem(query.Accept, index);
        }

        foreach (string host in SntpServers)
        {
            var completedEvent = new ManualResetEvent(false);
            waitHandles[++index] = completedEvent;
            var query = new SntpTimeQuery(host, timeout, completedEvent);
            queries[index] = query;
            ThreadPool.QueueUserWorkItem(query.Accept, index);
        }

        WaitHandle.WaitAny(waitHandles);

        for (int i = 0; i < queryCount; i++)
        {
            try
            {
                TimeQuery query = queries[i];
                if (query.Result == TimeQuery.InvalidTime)
                {
                    continue;
                }
                return query.Result;
            }
            catch (Exception ex)
            {
                Console.WriteLine(i + ex.Message);
            }
        }

        return fallbackTime;
    }

    public static bool IsNetworkAvailable()
    {
        return HasSuitableInterface(0L);
    }

    public static bool HasSuitableInterface(long minimumSpeed)
    {
        if (!NetworkInterface.GetIsNetworkAvailable())
        {
            return false;
        }

        foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
        {
            if (networkInterface.OperationalStatus == OperationalStatus.Up
                && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback
                && networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel
                && networkInterface.Speed >= minimumSpeed
                && networkInterface.Description.IndexOf("excluded-adapter-keyword", StringComparison.OrdinalIgnoreCase) < 0
                && networkInterface.Name.IndexOf("excluded-adapter-keyword", StringComparison.OrdinalIgnoreCase) < 0
                && !networkInterface.Description.Equals("excluded-adapter-description", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
        }

        return false;
    }
}
