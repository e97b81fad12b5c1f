/*
 * Runs asynchronous work to completion on the calling thread, or starts it on the thread pool
 * without waiting. An AsyncBridge swaps the thread's SynchronizationContext for a queue-based one.
 * Each Run counts a task and posts an item that awaits it. Dispose then pumps that queue until the
 * count drops to zero, and restores the previous context. A recorded error makes the loop throw
 * once the running item returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DorsaTia.AppBase
{
    public static class AsyncHelper
    {
        /// <summary>
        /// Each read builds a new bridge and installs its context on the calling thread, so dispose
        /// it on that same thread to pump the queued work and restore the earlier context.
        /// </summary>
        public static AsyncBridge Wait
        {
            get { return new AsyncBridge(); }
        }

        /// <summary>
        /// Returns once the work is scheduled; any exception from task, even one thrown before its
        /// first await, goes to handle, or is dropped when handle is null.
        /// </summary>
        public static void FireAndForget(Func<Task> task, Action<Exception> handle = null)
        {
            Task.Run(() =>
            {
                new Func<Task>(async () =>
                {
                    try
                    {
                        await task();
                    }
                    catch (Exception e)
                    {
                        if (handle != null)
                        {
                            handle(e);
                        }
                    }
                }).Invoke();
            });
        }

        public class AsyncBridge : IDisposable
        {
            private readonly SingleThreadSyncContext syncContext;
            private readonly SynchronizationContext previousContext;
            /// <summary>
            /// Run calls whose task has not settled; reaching zero is the only way the loop in
            /// Dispose is asked to stop.
            /// </summary>
            private int taskCount;

            internal AsyncBridge()
            {
                this.previousContext = SynchronizationContext.Current;
                this.syncContext = new SingleThreadSyncContext();
                SynchronizationContext.SetSynchronizationContext(this.syncContext);
            }

            public void Run(Task task, Action<Task> callback = null)
            {
                if (callback != null)
                {
                    // The callback is a plain continuation outside the count, so Dispose can
                    // return before it has run.
                    task.ContinueWith(callback);
                }

                // Counting before the item is queued keeps an earlier task that finishes first
                // from stopping the loop while this one is still pending.
                this.Increment();
                // The item runs inside RunMessageLoop, so the await resumes through this queue; a
                // failure is recorded for the loop to throw as an AggregateException.
                this.syncContext.Post(async _ =>
                {
                    try
                    {
                        await task;
                    }
                    catch (Exception e)
                    {
                        this.syncContext.SetError(e);
                        throw;
                    }
                    finally
                    {
                        this.Decrement();
                    }
                }, null);
            }

            public void Run<T>(Task<T> task, Action<Task<T>> callback = null)
            {
                if (callback != null)
                {
                    task.ContinueWith(callback);
                }

                this.Increment();
                this.syncContext.Post(async _ =>
                {
                    try
                    {
                        await task;
                    }
                    catch (Exception e)
                    {
                        this.syncContext.SetError(e);
                        throw;
                    }
                    finally
                    {
                        this.Decrement();
                    }
                }, null);
            }

            private void Increment()
            {
                Interlocked.Increment(ref this.taskCount);
            }

            private void Decrement()
            {
                Interlocked.Decrement(ref this.taskCount);
                // Stopping is posted rather than set directly, so items already queued ahead of it
                // still run first.
                if (this.taskCount == 0)
                {
                    this.syncContext.RequestStop();
                }
            }

            public void Dispose()
            {
                try
                {
                    // Blocks until the stop item runs or an item leaves an error; either way the
                    // finally restores the prior context.
                    this.syncContext.RunMessageLoop();
                }
                catch (Exception e)
                {
                    this.syncContext.SetError(e);
                    throw;
                }
                finally
                {
                    SynchronizationContext.SetSynchronizationContext(this.previousContext);
                }
            }
        }

        /// <summary>
        /// Work posted from any thread waits in the queue until RunMessageLoop executes it in
        /// order; the event wakes the loop when it is idle.
        /// </summary>
        private sealed class SingleThreadSyncContext : SynchronizationContext
        {
            private bool done;
            private Exception error;
            private readonly AutoResetEvent workItemsWaiting = new AutoResetEvent(false);
            private readonly Queue<Tuple<SendOrPostCallback, object>> items = new Queue<Tuple<SendOrPostCallback, object>>();

            public void SetError(Exception exception)
            {
                this.error = exception;
            }

            public override void Send(SendOrPostCallback d, object state)
            {
                throw new NotSupportedException();
            }

            public override void Post(SendOrPostCallback d, object state)
            {
                lock (this.items)
                {
                    this.items.Enqueue(Tuple.Create(d, state));
                }

                this.workItemsWaiting.Set();
            }

            public void RequestStop()
            {
                this.Post(_ => this.done = true, null);
            }

            public void RunMessageLoop()
            {
                while (!this.done)
                {
                    Tuple<SendOrPostCallback, object> workItem = null;
                    lock (this.items)
                    {
                        if (this.items.Count > 0)
                        {
                            workItem = this.items.Dequeue();
                        }
                    }

                    if (workItem != null)
                    {
                        // Items run outside the lock so other threads can keep posting meanwhile.
                        workItem.Item1(workItem.Item2);
                        if (this.error != null)
                        {
                            throw new AggregateException(this.error);
                        }
                    }
                    else
                    {
                        // Any Post since the last wait leaves the event set, so an item queued
                        // after the empty check is not missed.
                        this.workItemsWaiting.WaitOne();
                    }
                }
            }

            /// <summary>
            /// Returning this instance keeps every captured copy feeding the same queue and loop.
            /// </summary>
            public override SynchronizationContext CreateCopy()
            {
                return this;
            }
        }
    }
}
