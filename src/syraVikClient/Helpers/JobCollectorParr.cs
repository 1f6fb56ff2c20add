/*
 * Drains queued actions on a dedicated background thread, running each batch it takes through
 * Parallel.ForEach with a bounded degree of parallelism, or one by one when that bound is 1.
 * Producers add to a locked list and signal the worker only when it has marked itself idle; the
 * worker swaps the list out under the lock and runs the batch outside it. Dispose cancels the
 * token, which stops a parallel batch early, and empties the queue; the worker then leaves its
 * loop and disposes the event.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace syraVikClient.Helpers
{
    internal class JobCollectorParr : IDisposable
    {
        private List<Action> _pending;
        private Thread _thread;

        private readonly int _parallelOperations;
        private readonly object _locker;
        private readonly CancellationTokenSource _cancelTokenSource;
        private readonly ParallelOptions _parallelOptions;
        private readonly AutoResetEvent _reseter;

        private bool _dispose;
        private bool _waiting;

        public JobCollectorParr(int parallelOperations = 0, ThreadPriority priority = ThreadPriority.Normal)
        {
            // Zero or a negative value picks four workers per processor with a floor of 4; for
            // example 8 processors give 32 and 1 processor gives 4.
            this._parallelOperations = parallelOperations > 0 ? parallelOperations : Math.Max(Environment.ProcessorCount * 4, 4);
            this._locker = new object();
            this._pending = new List<Action>();
            this._reseter = new AutoResetEvent(false);
            this._cancelTokenSource = new CancellationTokenSource();
            this._parallelOptions = new ParallelOptions() { MaxDegreeOfParallelism = this._parallelOperations, CancellationToken = this._cancelTokenSource.Token };

            this._thread = new Thread(InvokeActions) { IsBackground = true, Priority = priority };
            this._thread.Start();
        }

        public void Dispose()
        {
            this._dispose = true;
            this._thread = null;
            this._cancelTokenSource.Cancel();

            lock (_locker)
            {
                this._pending = new List<Action>();
            }

            GC.SuppressFinalize(this);
        }

        public void QueueAction(Action value)
        {
            if (!this._dispose)
            {
                lock (_locker)
                {
                    this._pending.Add(value);
                }

                // _waiting is true only while the worker idles, so the signal is skipped when it
                // is busy; it finds new items on its next pass anyway.
                if (this._waiting && !this._dispose)
                {
                    _reseter.Set();
                }
            }
        }

        public void QueueActions(IEnumerable<Action> values)
        {
            if (!this._dispose)
            {
                lock (_locker)
                {
                    this._pending.AddRange(values);
                }

                if (this._waiting && !this._dispose)
                {
                    this._reseter.Set();
                }
            }
        }

        private void InvokeActions()
        {
            while (!this._dispose)
            {
                List<Action> pending = null;

                lock (_locker)
                {
                    if (_pending.Count > 0)
                    {
                        pending = this._pending;
                        this._pending = new List<Action>();
                    }
                }

                if (pending != null)
                {
                    this._waiting = false;

                    if (_parallelOperations > 1)
                    {
                        try
                        {
                            // Actions in a parallel batch run in no fixed order. Cancellation from
                            // Dispose surfaces as OperationCanceledException, which is caught here
                            // so the loop can see _dispose and exit.
                            Parallel.ForEach(pending, _parallelOptions, Invoke);
                        }
                        catch (OperationCanceledException)
                        {
                        }
                    }
                    else
                    {
                        // With a bound of 1 the batch runs on this thread in the order it was
                        // queued.
                        pending.ForEach(Invoke);
                    }
                }
                else
                {
                    this._waiting = true;
                    // Waits up to 20 ms or until a producer signals new work.
                    this._reseter.WaitOne(20);
                }
            }

            // The worker disposes the event itself once it has left the loop.
            this._reseter.Dispose();
        }

        private static void Invoke(Action action)
        {
            action.Invoke();
        }
    }
}
