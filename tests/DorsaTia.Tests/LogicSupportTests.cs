/*
 * Covers the support types beneath the clip logic: AsyncHelper's wait bridge, Retryable with its
 * ThrowIf and SleepFor policies, ReversedQueue and SortableCollection. The retry tests count calls
 * or record callback arguments. This pins how many attempts run and what happens when every
 * attempt fails.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using DorsaTia.AppBase;
using DorsaTia.Logic;
using DorsaTia.Logic.Base;
using DorsaTia.Logic.Retry;
using DorsaTia.Logic.Types;
using Xunit;

namespace DorsaTia.Tests
{
    public class LogicSupportTests
    {
        private static ClipText TextClip(string text)
        {
            return new ClipText(ClipBoardUtils.DataFormatUnicode, new StringDorsaTia(text), null);
        }

        [Fact]
        public void WaitBridgeRunsEveryQueuedTaskToItsEnd()
        {
            var finished = new List<string>();
            async Task Work(string name)
            {
                await Task.Delay(50);
                finished.Add(name);
            }

            // Disposing the bridge waits for the tasks it was given. Work adds to finished only
            // after a 50 ms delay, so the order in the list shows that the first block finished
            // before the second began.
            using (var bridge = AsyncHelper.Wait)
            {
                bridge.Run(Task.CompletedTask);
                bridge.Run(Work("plain"));
            }

            using (var bridge = AsyncHelper.Wait)
            {
                bridge.Run(Task.FromResult(0));
                // ContinueWith turns the Work task into a Task<int>, which covers the generic
                // overload; TaskScheduler.Default runs the continuation on the thread pool.
                bridge.Run(Work("generic").ContinueWith(_ => 0, TaskScheduler.Default));
            }

            Assert.Equal(new[] { "plain", "generic" }, finished);
        }

        [Fact]
        public void RetryRunsAgainUntilTheActionSucceeds()
        {
            var calls = 0;

            // Calls 1 and 2 throw and call 3 returns 3, within the limit of five; a zero sleep
            // keeps the test fast.
            var result = Retryable.RetryFunc(() => ++calls < 3 ? throw new IOException() : calls, ThrowIf.RetryCountIs(5), SleepFor.Milliseconds(0));

            Assert.Equal(3, result);
        }

        [Fact]
        public void RetryRethrowsTheLastErrorWhenAttemptsRunOut()
        {
            var calls = 0;

            // With RetryCountIs(2) the second failure is rethrown and not retried, so the action
            // runs exactly twice.
            Assert.Throws<IOException>(() => Retryable.RetryAction(() => { calls++; throw new IOException(); }, ThrowIf.RetryCountIs(2), SleepFor.Milliseconds(0)));
            Assert.Equal(2, calls);
        }

        [Fact]
        public async Task FinalCallbackSwallowsTheErrorAndGivesTheDefault()
        {
            var failedAttempts = 0;
            var allFailed = false;

            // ThrowIf.Always stops after the first failure. The first callback runs once for that
            // failure and the second marks that all attempts failed. The error is swallowed, so
            // default(int), 0, comes back.
            var result = await Retryable.RetryFuncAsync<int>(() => throw new IOException(), ThrowIf.Always, null, () => failedAttempts++, () => allFailed = true);

            Assert.Equal(0, result);
            Assert.Equal(1, failedAttempts);
            Assert.True(allFailed);
        }

        [Fact]
        public void SleepIsAskedWithTheAttemptNumberAndTheError()
        {
            var asked = new List<int>();
            var error = new IOException();

            Assert.Throws<IOException>(() => Retryable.RetryAction(() => throw error, ThrowIf.RetryCountIs(3), SleepFor.Custom((n, e) => { Assert.Same(error, e); asked.Add(n); return 0; })));

            // Three attempts leave two sleeps between them, asked with attempt numbers 1 and 2 and
            // the error just thrown; the third failure is rethrown with no sleep.
            Assert.Equal(new[] { 1, 2 }, asked);
        }

        [Fact]
        public void RandomExponentialSleepGrowsWithTheSquareOfTheAttempt()
        {
            var sleep = SleepFor.RandomExponential(50);

            // The lower bounds are 50 plus the attempt number squared: 50 + 9 = 59 and 50 + 100 =
            // 150. The upper bounds leave room for a random part.
            Assert.InRange(sleep.SleepMilliseconds(3, null), 59, 66);
            Assert.InRange(sleep.SleepMilliseconds(10, null), 150, 171);
        }

        [Fact]
        public void ReversedQueueListsTheNewestFirstAndIndexesFromTheOldest()
        {
            var queue = new ReversedQueue<IClip>();
            var old = TextClip("old");
            var middle = TextClip("middle");
            var newest = TextClip("newest");
            queue.Enqueue(old);
            queue.Enqueue(middle);
            queue.Enqueue(newest);

            // Enumeration gives the newest clip first, while IndexOf and the indexer count from
            // the oldest: old is at 0 and middle is at 1.
            Assert.Equal(new IClip[] { newest, middle, old }, queue.ToList());
            Assert.Equal(1, queue.IndexOf(middle));
            Assert.Same(old, queue[0]);
        }

        [Fact]
        public void ReversedQueueKeepsItsOrderThroughSerialization()
        {
            var queue = new ReversedQueue<Clip>();
            queue.Add(TextClip("first"));
            queue.Add(TextClip("second"));
            var serializer = new DataContractSerializer(typeof(ReversedQueue<Clip>));
            var stream = new MemoryStream();

            serializer.WriteObject(stream, queue);
            stream.Position = 0;
            var read = (ReversedQueue<Clip>)serializer.ReadObject(stream);

            // The queue read back enumerates the clips in the order they were added with Add.
            Assert.Equal(new[] { "first", "second" }, read.Select(c => c.Content.ToString()));
        }

        [Fact]
        public void TogglingPriorityPinsTheStoredTwin()
        {
            var queue = new ReversedQueue<IClip>();
            var stored = TextClip("pin me");
            queue.Enqueue(stored);

            // A different instance with the same text is toggled, yet the stored clip is the one
            // that gets pinned and reported as prioritized.
            queue.TogglePrioritized(TextClip("pin me"));

            Assert.True(stored.Pinned);
            Assert.True(queue.IsPrioritized(stored));
        }

        [Fact]
        public async Task ForEachRemoveEmptiesTheCollectionAfterEachAction()
        {
            var collection = new SortableCollection<IClip> { TextClip("a"), TextClip("b") };
            var seen = new List<IClip>();

            // Each clip is handed to the action and removed; afterwards the collection is empty
            // and a removed clip's index is -1.
            var result = await collection.ForEachRemoveAsync(c => { seen.Add(c); return Task.CompletedTask; });

            Assert.True(result.ResultBool);
            Assert.Equal(2, seen.Count);
            Assert.Empty(collection);
            Assert.Equal(-1, (await collection.IndexOfAsync(seen[0])).ResultInt);
        }
    }
}
