/*
 * Runs queued actions in order on one background thread. QueueAction appends to a locked list, and
 * the worker swaps that list for an empty one and invokes the batch it took outside the lock, so
 * producers are not held while actions run. Reset drops pending work and sets a flag that stops
 * the batch in progress; the next QueueAction clears that flag.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace syraVikClient.Helpers
{
    internal class JobCollector : IDisposable
    {
        private Thread _thread;
        private bool _cancel;
        private bool _dispose;

        private readonly object _locker = new object();
        private List<Action> _pending = new List<Action>();
        private AutoResetEvent _reseter = new AutoResetEvent(false);
        private AutoResetEvent _blocker = new AutoResetEvent(false);

        public JobCollector()
        {
            _thread = new Thread(InvokeActions) { IsBackground = true };
            _thread.Start();
        }

        public void Reset()
        {
            lock (this._locker)
            {
                _cancel = true;
                _pending = new List<Action>();
            }
            _reseter.Set();
        }

        public void QueueAction(Action value)
        {
            if (!_dispose)
            {
                int pendingCount = 0;

                lock (this._locker)
                {
                    _pending.Add(value);
                    pendingCount = _pending.Count;
                    _cancel = false;
                }

                // Once more than 10 actions are pending the producer waits on _blocker for up to 1
                // ms, which acts as a short throttle.
                if (pendingCount > 10)
                {
                    this._blocker.WaitOne(1);
                }
            }
        }

        public void Dispose()
        {
            // Clearing _thread and setting _dispose end the worker loop; Reset then drops pending
            // actions and wakes the worker so it need not sit out its 50 ms wait.
            this._dispose = true;
            this._thread = null;
            this.Reset();
            GC.SuppressFinalize(this);
        }

        private void InvokeActions()
        {
            while (_thread != null && !_dispose)
            {
                List<Action> pending = null;

                lock (_locker)
                {
                    if (_pending.Count > 0)
                    {
                        pending = _pending;
                        this._pending = new List<Action>();
                    }
                }

                if (pending != null)
                {
                    var index = 0;

                    foreach (Action item in pending)
                    {
                        if (_cancel)
                        {
                            break;
                        }

                        if (_dispose)
                        {
                            break;
                        }

                        item.Invoke();
                        // The worker pauses up to 1 ms here; because index starts at 0 and is
                        // incremented after the check, the first pause comes after action 101 and
                        // then every 100 actions.
                        if (index == 100)
                        {
                            index = 0;
                            _reseter.WaitOne(1);
                        }

                        index++;
                    }

                    pending = null;
                }
                else
                {
                    // Idle wait of up to 50 ms; Reset sets _reseter to wake the worker early.
                    this._reseter.WaitOne(50);
                }
            }
        }
    }
}
