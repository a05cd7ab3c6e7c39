// Stand-in for Unity coroutines: Coroutine, WaitForSeconds (scaled time), WaitForSecondsRealtime,
// nested IEnumerator/Coroutine yields and CustomYieldInstruction. Stepped once a frame after Update. Own code.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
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

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float seconds;
        float waitUntil = -1f;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (waitUntil < 0f)
                {
                    waitUntil = Time.realtimeSinceStartup + seconds;
                }
                if (Time.realtimeSinceStartup < waitUntil - 1e-5f)
                {
                    return true;
                }
                waitUntil = -1f;
                return false;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        float resumeAt = -1f;
        int steppedFrame = -1;
        Coroutine waitingFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }

        /// <summary>Runs the routine until it yields something that waits.</summary>
        internal void Step()
        {
            if (done || steppedFrame == Time.frameCount)
            {
                return;
            }
            steppedFrame = Time.frameCount;
            if (resumeAt >= 0f)
            {
                if (Time.time < resumeAt - 1e-5f)
                {
                    return;
                }
                resumeAt = -1f;
            }
            if (waitingFor != null)
            {
                if (!waitingFor.done)
                {
                    return;
                }
                waitingFor = null;
            }
            while (!done && !owner.destroyed)
            {
                IEnumerator top = stack.Peek();
                if (!top.MoveNext())
                {
                    stack.Pop();
                    if (stack.Count == 0)
                    {
                        done = true;
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is WaitForSeconds wait)
                {
                    resumeAt = Time.time + wait.seconds;
                    return;
                }
                if (current is Coroutine other)
                {
                    if (other.done)
                    {
                        continue;
                    }
                    waitingFor = other;
                    return;
                }
                if (current is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                return;
            }
        }
    }
}
