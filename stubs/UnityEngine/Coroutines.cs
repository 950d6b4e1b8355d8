/*
 * Stand-ins for the engine's coroutine types (Coroutine, YieldInstruction, WaitForSeconds, WaitForEndOfFrame,
 * AsyncOperation) and the scheduler that resumes coroutines during EngineHost.RunFrame.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float _seconds;

        public WaitForSeconds(float seconds)
        {
            _seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// A coroutine that yields it waits until isDone (set, or overridden, by the stand-in that started it).
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone { get; internal set; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        private readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        private object _wait;      // what the routine yielded last
        private int _readyFrame;   // the first frame it may resume in
        private double _resumeTime; // for WaitForSeconds
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _stack.Push(routine);
        }

        internal bool IsReady(bool endOfFrame)
        {
            if (_done || EngineHost.Frame < _readyFrame || endOfFrame != (_wait is WaitForEndOfFrame))
                return false;
            switch (_wait)
            {
                case WaitForSeconds _:
                    return Time._time >= _resumeTime - 1e-6;
                case AsyncOperation operation:
                    return operation.isDone;
                case Coroutine coroutine:
                    return coroutine._done;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Runs the routine to its next yield. A yielded IEnumerator runs nested at once; the outer routine goes on
        /// when it ends. An exception is logged and ends the coroutine.
        /// </summary>
        internal void Step()
        {
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (_done)
                    return;
                if (!more)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                        Stop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    _stack.Push(nested);
                    continue;
                }
                _wait = top.Current;
                _readyFrame = _wait is WaitForEndOfFrame && !EngineHost.InEndOfFrame
                    ? EngineHost.Frame
                    : EngineHost.Frame + 1;
                if (_wait is WaitForSeconds wait)
                    _resumeTime = Time._time + wait._seconds;
                return;
            }
        }

        internal void Stop()
        {
            _done = true;
            _owner._coroutines.Remove(this);
        }
    }

    internal static class CoroutineScheduler
    {
        private static readonly List<Coroutine> _coroutines = new List<Coroutine>();

        internal static void Add(Coroutine coroutine)
        {
            _coroutines.Add(coroutine);
        }

        /// <summary>
        /// Resumes the coroutines that are ready: after Update (endOfFrame false) or at the end of the frame. Repeats
        /// while any resumed, so one waiting for a coroutine that ends in this pass goes on in the same frame.
        /// </summary>
        internal static void Run(bool endOfFrame)
        {
            bool resumed = true;
            while (resumed)
            {
                resumed = false;
                foreach (Coroutine coroutine in _coroutines.ToArray())
                    if (coroutine.IsReady(endOfFrame))
                    {
                        coroutine.Step();
                        resumed = true;
                    }
            }
            _coroutines.RemoveAll(c => c._done);
        }

        internal static void Clear()
        {
            _coroutines.Clear();
        }
    }
}
