using System;
using System.Threading;
using System.Threading.Tasks;

namespace DorsaTia.Logic
{
    /// <summary>
    /// This timer executes the Tick event (choose 'spontaneously') on a *separate* thread.
    /// Therefore it is called a BACKGROUND TIMER.
    /// </summary>
    public class BackgroundTimer
    {
        #region Properties

        public event EventHandler<EventArgs> Tick;

        private TimeSpan interval;

        /// <summary>
        ///     The amount of time between successive elapsed events.
        /// </summary>
        public TimeSpan Interval
        {
            get { return interval; }

            //Needed, because changing interval does not become effective as long as the following code did not run his corresponding task
            //so we restart the timer completely.
            set
            {
                if (IsEnabled)
                {
                    Stop();
                    interval = value;
                    Start();
                }
                else
                {
                    interval = value;
                }
            }
        }

        /// <summary>
        /// True selects ExecuteCalculateDelays, false selects Execute; a change takes effect
        /// through the same Stop and Start restart as Interval.
        /// </summary>
        private bool runOnSeperateThreadAndCalculateDelays = true;

        public bool AdjustDelays
        {
            get { return runOnSeperateThreadAndCalculateDelays; }
            set
            {
                if (IsEnabled)
                {
                    Stop();
                    runOnSeperateThreadAndCalculateDelays = value;
                    Start();
                }
                else
                {
                    runOnSeperateThreadAndCalculateDelays = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the timer is running.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return isEnabled;
            }
            set
            {
                // Start and Stop already ignore repeated calls; this check just avoids the call.
                if (isEnabled == value)
                    return;
                if (value)
                    Start();
                else
                    Stop();
            }
        }

        #endregion Properties
        
        #region Fields

        /// <summary>
        /// Signalled by Stop to cut the current wait short, so the loop sees isEnabled as false
        /// without waiting a full interval.
        /// </summary>
        private readonly AutoResetEvent semaphore;

        /// <summary>
        /// Set by the loop as it exits, so Stop returns only after no further Tick can be raised.
        /// </summary>
        private readonly AutoResetEvent wait_for_this;

        private bool isEnabled;

        #endregion Fields

        #region Methods

        public BackgroundTimer()
        {
            semaphore = new AutoResetEvent(false);
            wait_for_this = new AutoResetEvent(false);
        }
        
        /// <summary>
        /// Starts the timer.
        /// </summary>
        public void Start()
        {
            if (isEnabled)
                return;
            isEnabled = true;
            // Clears a signal left over from an earlier Stop, otherwise the first wait would end
            // at once.
            semaphore.Reset();
            if (runOnSeperateThreadAndCalculateDelays)
                Task.Run(new Action(ExecuteCalculateDelays));    
            else
                Task.Run(new Action(Execute));
        }

        /// <summary>
        /// Stops the timer.
        /// </summary>
        public void Stop()
        {
            if (!isEnabled)
                return;
            isEnabled = false;
            semaphore.Set();
            // Blocks until the loop ends; calling Stop from a Tick handler would wait on the same
            // thread that must set this event.
            wait_for_this.WaitOne();
        }

        /// <summary>
        /// This method simply waits until the next Tick should be processed and then triggers it.
        /// It runs on a separate thread.
        /// </summary>
        private void Execute()
        {
            while (isEnabled)
            {
                semaphore.WaitOne(interval);
                // Checked again after the wait because Stop may have cleared isEnabled during it;
                // no Tick is raised then.
                if (isEnabled)
                    Tick?.Invoke(this, null);
            }
            wait_for_this.Set();
        }

        /// <summary>
        /// In addition to Execute, this method takes care that the ticks always occur in
        /// the intended interval due to some adjustments.
        /// When the user stops the timer running at some n*(interval) + x, where x is a time span &lt; interval and n is an integer &gt; 0,
        /// when he starts the timer again it will tick after t = interval - x passed.
        /// When n now becomes n+1 it will tick at now n*(interval) + t = (n+1)*(interval) - interval + interval - x = (n+1)*(interval) - x, i. e.
        /// x is a constant for him that he will set accidentally depending on when he stops the timer.
        /// This method will recalculate delays to avoid that.
        /// This means it will trick the first time in newly started timer after interval - x passed and second time after (n+1)*(interval) has passed.
        /// </summary>
        private void ExecuteCalculateDelays()
        {
            long numberOfTimerRuns = 0;
            DateTime startedAtDateTime = DateTime.Now;
            TimeSpan delay;
            while (isEnabled)
            {
                DateTime now = DateTime.Now;
                TimeSpan timePassedSinceStartedAtDateTime = now - startedAtDateTime;
                // Each tick aims at a fixed point, (runs + 1) * interval after start. With a 10 s
                // interval and a handler taking 3 s, the second wait is 20 - 13 = 7 s.
                delay = (TimeSpan.FromSeconds(interval.TotalSeconds * (numberOfTimerRuns + 1)) - timePassedSinceStartedAtDateTime);
                // When a handler overran the target, the loop waits a whole interval and does not
                // catch up on missed ticks.
                if (delay.TotalMilliseconds < 0)
                    delay = interval;
                semaphore.WaitOne(delay);
                if (isEnabled)
                    Tick?.Invoke(this, null);
                numberOfTimerRuns++;
            }
            wait_for_this.Set();
        }

        #endregion Methods
    }
}
