/*
 * A delayed worker that, when triggered, attaches its pump thread's input processing to the thread
 * that created it and detaches on release, through Win32 AttachThreadInput. On other platforms the
 * delay cycle still runs but these hooks do nothing.
 */
using System;
using System.Runtime.InteropServices;

internal class ThreadInputAttacher : DelayedWorker, IDelayedTarget
{
    int _ownerThreadId;
    int _attachedThreadId;

    public ThreadInputAttacher(TimeSpan interval, bool enabled)
    {
        // Stores the native id of the creating thread, because AttachThreadInput needs OS thread
        // ids, not managed ones. Construct this on the thread whose input state should be shared.
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            _ownerThreadId = NativeMethods.GetCurrentThreadId();
        // Passes itself as the target, so its own OnTriggered and OnRelease, and any overrides,
        // run on the pump thread.
        Start(this, interval, enabled);
    }

    public ThreadInputAttacher(TimeSpan interval) : this(interval, true)
    {
    }

    public virtual void OnTriggered()
    {
        if (!RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            return;
        // This runs on the pump thread, so the id stored here is the pump thread's own.
        _attachedThreadId = NativeMethods.GetCurrentThreadId();
        NativeMethods.AttachThreadInput(_attachedThreadId, _ownerThreadId, true);
    }

    public virtual void OnRelease()
    {
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
            NativeMethods.AttachThreadInput(_attachedThreadId, _ownerThreadId, false);
    }

    static class NativeMethods
    {
        [DllImport("user32.DLL")]
        public static extern bool AttachThreadInput(int attach, int into, bool f);

        [DllImport("kernel32.DLL")]
        public static extern int GetCurrentThreadId();
    }
}
