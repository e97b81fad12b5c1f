/*
 * Measures elapsed time by reading DateTime.UtcNow ticks (100 ns units) rather than a
 * high-resolution counter. Start records a timestamp, and Stop adds the span since then to a
 * stored total. The elapsed properties add any in-progress span to that total on each read, so
 * repeated Start/Stop pairs sum their intervals.
 */
using System;

namespace DorsaTia.Logic.Diagnostics
{
    public class DorsaTiaStopwatch
    {
        /// <summary>
        /// Ticks per second of the timestamp source, so ElapsedTicks and Elapsed use the same unit.
        /// </summary>
        public const long Frequency = 10000000L;
        /// <summary>
        /// Sum of all completed Start-to-Stop intervals, in ticks.
        /// </summary>
        private long m_elapsed;
        private bool m_isRunning;
        /// <summary>
        /// Set by Start or Restart and only read while m_isRunning is true.
        /// </summary>
        private long m_startTimeStamp;

        public DorsaTiaStopwatch()
        {
            Reset();
        }
        public TimeSpan Elapsed
        {
            get
            {
                return new TimeSpan(this.GetElapsedDateTimeTicks());
            }
        }
        public long ElapsedMilliseconds
        {
            get
            {
                // There are 10,000 ticks per millisecond, so 25,000,000 ticks gives 2500, with the
                // remainder truncated.
                return this.GetElapsedDateTimeTicks() / 10000L;
            }
        }
        public long ElapsedTicks
        {
            get
            {
                return this.GetRawElapsedTicks();
            }
        }
        public bool IsRunning
        {
            get
            {
                return this.m_isRunning;
            }
        }
        public static DorsaTiaStopwatch StartNew()
        {
            DorsaTiaStopwatch stopwatch = new DorsaTiaStopwatch();
            stopwatch.Start();
            return stopwatch;
        }

        public static long GetTimestamp()
        {
            return DateTime.UtcNow.Ticks;
        }

        public void Reset()
        {
            this.m_elapsed = 0L;
            this.m_isRunning = false;
            this.m_startTimeStamp = 0L;
        }
        public void Restart()
        {
            this.m_elapsed = 0L;
            this.m_startTimeStamp = DorsaTiaStopwatch.GetTimestamp();
            this.m_isRunning = true;
        }
        public void Start()
        {
            // A second Start while running is ignored, which keeps the first start timestamp.
            if (this.m_isRunning)
            {
                return;
            }
            this.m_startTimeStamp = DorsaTiaStopwatch.GetTimestamp();
            this.m_isRunning = true;
        }
        public void Stop()
        {
            if (this.m_isRunning == false)
            {
                return;
            }
            this.m_elapsed += DorsaTiaStopwatch.GetTimestamp() - this.m_startTimeStamp;
            this.m_isRunning = false;
            // If UtcNow reads earlier than the start timestamp, the total could go negative, so it
            // is clamped to zero.
            if (this.m_elapsed < 0L)
            {
                this.m_elapsed = 0L;
            }
        }

        private long GetElapsedDateTimeTicks()
        {
            return this.GetRawElapsedTicks();
        }

        private long GetRawElapsedTicks()
        {
            long elapsed = this.m_elapsed;
            if (this.m_isRunning)
            {
                // Adds the current interval to the result without changing any stored state.
                elapsed += DorsaTiaStopwatch.GetTimestamp() - this.m_startTimeStamp;
            }
            return elapsed;
        }
    }
}
