/*
 * Runs a background pump thread that calls OnTriggered on its target when no Signal arrives within
 * the interval, then waits for the next Signal or Dispose and calls OnRelease. The pump thread and
 * callers share fields without locks. With a 200 ms interval, Dispose at 150 ms ends the wait and
 * nothing is triggered. With a trigger at 200 ms, Dispose at 900 ms causes OnRelease and then the
 * thread exits.
 */
using System;
using System.Threading;

class DelayedWorker : IDisposable
{
    IDelayedTarget _wait;
    TimeSpan _interval;

    /// <summary>
    /// Keeps track of whether disposal is in progress.
    /// </summary>
    bool _disposeFlag;

    Thread _thread;
    bool _triggerFlag;

    ManualResetEvent _event = new ManualResetEvent(false);

    bool _enabled = true;

    /// <summary>
    /// Lets a derived class call Start itself, for example to pass itself as the target once its
    /// own fields are set.
    /// </summary>
    protected DelayedWorker()
    {
    }

    public DelayedWorker(IDelayedTarget wait, TimeSpan interval, bool enabled)
    {
        Start(wait, interval, enabled);
    }

    protected void Start(IDelayedTarget wait, TimeSpan interval, bool enabled)
    {
        _wait = wait;
        _interval = interval;
        _enabled = enabled;

        _thread = new Thread(Pump);
        _thread.Name = GetType().Name + " Pump";
        _thread.IsBackground = true;
        _thread.Start();
    }

    void Pump()
    {
        do
        {
            _triggerFlag = false;

            PumpIdle();

            if (_triggerFlag)
                PumpTrig();
        } while (!_disposeFlag);
    }

    void PumpIdle()
    {
        bool satisfied = _event.WaitOne(_interval, false);

        // A manual-reset event stays set, so without Reset the next wait would return at once.
        _event.Reset();

        // With the flag off, a timeout triggers nothing and the pump just waits again.
        if (!satisfied && _enabled)
        {
            try
            {
                _wait.OnTriggered();
            }
            finally
            {
                _triggerFlag = true;
            }
        }
    }

    void PumpTrig()
    {
        // Waits without a timeout, so only Signal or Dispose wakes it, and OnRelease runs in
        // either case.
        _event.WaitOne();

        _event.Reset();
        _wait.OnRelease();
    }

    public void Signal()
    {
        _event.Set();
    }

    public void Dispose()
    {
        if (_disposeFlag)
            return;

        // Set wakes whichever wait is in progress, and the loop then sees the flag and exits after
        // at most one release.
        _disposeFlag = true;
        _event.Set();
    }

    public bool GetAutoRelease()
    {
        return _enabled;
    }

    public void SetAutoRelease(bool value)
    {
        _enabled = value;
    }

    public TimeSpan GetDelay()
    {
        return _interval;
    }

    public void SetDelay(TimeSpan value)
    {
        _interval = value;
    }
}
