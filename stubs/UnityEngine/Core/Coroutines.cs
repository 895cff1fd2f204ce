// Stand-in for Unity's Coroutine and yield instructions (WaitForSeconds, WaitForSecondsRealtime, ...).
using System;
using UnityEngine.Host;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private double until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }

        // The wait starts at the first check and starts again once it has ended (so an instance can be reused).
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Time.unscaledTimeD + waitTime - 1e-6;
                if (Time.unscaledTimeD < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => !predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting => predicate();
    }

    /// <summary>A running coroutine: a stack of nested enumerators owned by one MonoBehaviour.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal Func<bool> waiting;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
            stack.Push(routine);
        }

        /// <summary>Runs until the next yield that waits; false once finished.</summary>
        internal void Step()
        {
            while (!done)
            {
                if (waiting != null)
                {
                    if (waiting()) return;
                    waiting = null;
                }
                var top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Engine.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                if (!Wait(top.Current)) return;
            }
        }

        // Sets what to wait for; true when execution continues at once.
        private bool Wait(object y)
        {
            switch (y)
            {
                case null:
                // Unity resumes after WaitForEndOfFrame at the end of the current frame, and after
                // WaitForFixedUpdate once the next physics step has run. This stub treats both
                // like null: it resumes only once Engine.FrameCount has changed.
                case WaitForEndOfFrame _:
                case WaitForFixedUpdate _:
                    int frame = Engine.FrameCount;
                    waiting = () => Engine.FrameCount == frame;
                    return false;
                case WaitForSeconds s:
                    double until = Time.timeD + s.seconds - 1e-6;
                    waiting = () => Time.timeD < until;
                    return false;
                case Coroutine c:
                    waiting = () => !c.done;
                    return false;
                case AsyncOperation op:
                    waiting = () => !op.isDone;
                    return false;
                case CustomYieldInstruction cy:
                    if (!cy.keepWaiting) return true;
                    waiting = () => cy.keepWaiting;
                    return false;
                case IEnumerator e:
                    stack.Push(e);
                    return true;
                default:
                    frame = Engine.FrameCount;
                    waiting = () => Engine.FrameCount == frame;
                    return false;
            }
        }
    }
}
