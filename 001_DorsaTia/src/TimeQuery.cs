/*
 * Base for one time lookup run on a pool thread: Accept stores the result of QueryServer, then
 * sets the completion event the caller waits on.
 */
using System;
using System.Threading;

public abstract class TimeQuery : IValueSink
{
    public static readonly DateTime InvalidTime = DateTime.MinValue;

    protected TimeQuery(string host, int timeout, ManualResetEvent completedEvent)
    {
        CompletedEvent = completedEvent;
        Timeout = timeout;
        Host = host;
        Result = DateTime.MinValue;
    }

    public string Host { get; private set; }

    public int Timeout { get; private set; }

    public ManualResetEvent CompletedEvent { get; private set; }

    public DateTime Result { get; private set; }

    protected abstract DateTime QueryServer();

    public void Accept(object state)
    {
        Result = QueryServer();
        if (Result == InvalidTime)
        {
            // A failed query delays its signal by twice the timeout, so a succeeding query is
            // likelier to wake the waiter first.
            Thread.Sleep(Timeout * 2);
        }
        CompletedEvent.Set();
    }
}
