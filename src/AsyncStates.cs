/*
 * Defines three sealed state classes over AsyncStateBase<int> that implement the same five
 * interfaces and differ only in how many fields they carry. The tracked form adds a public Value,
 * an index and a nullable IResultSource<int>, and the full form adds a count and a result to
 * those. Each constructor stores the given state and the managed id of the thread that created the
 * object.
 */
using System.Diagnostics;
using System.Threading;

static class AsyncStates
{
    internal sealed class AwaitStateBasic :
        AsyncStateBase<int>,
        IStateful,
        IResultSource<int>,
        IProvisionable,
        IAsyncStateTracker
    {
        [DebuggerHidden]
        public AwaitStateBasic(int state)
        {
            m_State = state;
            // This is read inside the constructor, so it holds the creating thread's id, not the
            // id of any thread that uses the object later.
            m_ThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        int m_State;
        int m_Current;
        int m_ThreadId;
        int m_Step;
    }

    internal sealed class AwaitStateTracked :
        AsyncStateBase<int>,
        IStateful,
        IResultSource<int>,
        IProvisionable,
        IAsyncStateTracker
    {
        [DebuggerHidden]
        public AwaitStateTracked(int state)
        {
            m_State = state;
            m_ThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        int m_State;
        int m_Current;
        int m_ThreadId;
        int m_Step;
        public int Value;
        int m_Index;
        IResultSource<int>? m_Source;
    }

    internal sealed class AwaitStateFull :
        AsyncStateBase<int>,
        IStateful,
        IResultSource<int>,
        IProvisionable,
        IAsyncStateTracker
    {
        [DebuggerHidden]
        public AwaitStateFull(int state)
        {
            m_State = state;
            m_ThreadId = Thread.CurrentThread.ManagedThreadId;
        }

        int m_State;
        int m_Current;
        int m_ThreadId;
        int m_Step;
        public int Value;
        int m_Index;
        int m_Count;
        IResultSource<int>? m_Source;
        int m_Result;
    }
}
