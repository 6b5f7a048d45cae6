// Stand-in for UnityEngine.Coroutine (Unity engine): a running coroutine, stepped by the frame loop;
// nested IEnumerators (and CustomYieldInstructions) run on its own stack.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal enum Wait
        {
            NextFrame,
            Seconds,
            EndOfFrame,
            Routine,
            Operation,
        }

        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool done;
        internal Wait wait;
        private int m_WaitFrame;
        private float m_WaitUntil;
        private Coroutine m_WaitRoutine;
        private AsyncOperation m_WaitOperation;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            m_Stack.Push(routine);
        }

        internal void Finish()
        {
            done = true;
            owner.m_Coroutines.Remove(this);
        }

        // Whether it may go on in the update phase of this frame.
        internal bool ReadyInUpdate()
        {
            if (done)
            {
                return false;
            }
            switch (wait)
            {
                case Wait.NextFrame:
                    return Lifecycle.FrameCount > m_WaitFrame;
                case Wait.Seconds:
                    return Lifecycle.FrameCount > m_WaitFrame && Time.time >= m_WaitUntil;
                case Wait.Routine:
                    return m_WaitRoutine.done;
                case Wait.Operation:
                    return m_WaitOperation.isDone;
                default:
                    return false;
            }
        }

        // Runs the coroutine until it yields something to wait for, or ends.
        internal void Step()
        {
            while (!done)
            {
                if (Object.IsNull(owner))
                {
                    Finish();
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        Finish();
                        return;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                m_WaitFrame = Lifecycle.FrameCount;
                if (y is WaitForSeconds seconds)
                {
                    wait = Wait.Seconds;
                    m_WaitUntil = Time.time + seconds.seconds;
                }
                else if (y is WaitForEndOfFrame)
                {
                    wait = Wait.EndOfFrame;
                }
                else if (y is Coroutine other && other != this)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    wait = Wait.Routine;
                    m_WaitRoutine = other;
                }
                else if (y is AsyncOperation op)
                {
                    if (op.isDone)
                    {
                        continue;
                    }
                    wait = Wait.Operation;
                    m_WaitOperation = op;
                }
                else
                {
                    // This branch also catches WaitForFixedUpdate, if it is yielded, so it waits
                    // just one frame here; Unity resumes it after the next FixedUpdate.
                    wait = Wait.NextFrame;
                }
                return;
            }
        }
    }
}
