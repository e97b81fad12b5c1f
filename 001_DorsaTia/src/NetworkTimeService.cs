/*
 * Fetches the current time from one host by starting a TCP daytime query and an SNTP query in
 * parallel on the thread pool, each signalling its own event when done. After the first signal it
 * scans the queries in start order and returns the first one holding a valid time, otherwise the
 * fallback. The fallback is also returned when no usable network interface is found.
 */
using System;
using System.Net.NetworkInformation;
using System.Threading;

public sealed class NetworkTimeService
{
    /// <summary>
    /// Asks the host for the time over TCP (daytime) and SNTP; the first valid answer wins.
    /// </summary>
    public static DateTime GetNetworkTime(string host, DateTime fallbackTime, int timeout)
    {
        string[] daytimeServers = { host };
        string[] sntpServers = { host };

        if (!IsNetworkAvailable())
        {
            return fallbackTime;
        }

        // There is one query per server per protocol, so with one host this is 2: index 0 is the
        // TCP query and index 1 is the SNTP query.
        int queryCount = daytimeServers.Length + sntpServers.Length;
        var waitHandles = new WaitHandle[queryCount];
        var queries = new TimeQuery[queryCount];
        int index = -1;

        foreach (string server in daytimeServers)
        {
            var completedEvent = new ManualResetEvent(false);
            waitHandles[++index] = completedEvent;
            var query = new TcpTimeQuery(server, timeout, completedEvent);
            queries[index] = query;
            ThreadPool.QueueUserWorkItem(query.Accept, index);
        }

        foreach (string server in sntpServers)
        {
            var completedEvent = new ManualResetEvent(false);
            waitHandles[++index] = completedEvent;
            var query = new SntpTimeQuery(server, timeout, completedEvent);
            queries[index] = query;
            ThreadPool.QueueUserWorkItem(query.Accept, index);
        }

        // Blocks until any query signals. There is no timeout here, so it relies on failed queries
        // still signalling after their delayed sleep.
        WaitHandle.WaitAny(waitHandles);

        for (int i = 0; i < queryCount; i++)
        {
            try
            {
                TimeQuery query = queries[i];
                // A query that is still running reads as InvalidTime and is skipped, so a later
                // valid result from it is never seen.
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
            // An interface counts only when it is up, is neither loopback nor tunnel, reaches the
            // given speed, and matches none of the excluded name and description strings.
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
