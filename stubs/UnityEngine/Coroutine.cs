// Stand-in for UnityEngine.Coroutine and the yield instructions: a running IEnumerator the frame loop resumes.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;

        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();

        private object waitingOn;

        private float resumeTime;

        internal bool done;

        internal int lastFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        internal void Stop()
        {
            done = true;
            stack.Clear();
        }

        internal bool Ready(bool endOfFrame)
        {
            if (done)
            {
                return false;
            }
            if (waitingOn is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            if (waitingOn is WaitForSeconds)
            {
                return Time.time >= resumeTime;
            }
            if (waitingOn is Coroutine other)
            {
                return other.done;
            }
            // Any other yielded value resumes on the next frame here, including an object such as
            // an AsyncOperation, which Unity holds until it completes.
            return true;
        }

        // Runs until the next yield that has to wait, or to the end.
        internal void Advance()
        {
            while (!done && stack.Count > 0)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done)
                {
                    return;
                }
                if (!moved)
                {
                    stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                waitingOn = current;
                if (current is WaitForSeconds wait)
                {
                    resumeTime = Time.time + wait.seconds;
                }
                return;
            }
            done = true;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float waitUntil;

        public WaitForSecondsRealtime(float time)
        {
            waitUntil = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < waitUntil; }
        }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;

        public WaitUntil(Func<bool> predicate)
        {
            this.predicate = predicate;
        }

        public override bool keepWaiting
        {
            get { return !predicate(); }
        }
    }
}
