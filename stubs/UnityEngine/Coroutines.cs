// Part of the Unity engine stand-in: yield instructions and the coroutine state the player loop steps.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
        internal virtual bool KeepWaiting
        {
            get { return false; }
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

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float _until;

        public WaitForSecondsRealtime(float time)
        {
            _until = Time.realtimeSinceStartup + time;
        }

        public override bool keepWaiting
        {
            get { return Time.realtimeSinceStartup < _until; }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour _owner;
        internal readonly IEnumerator _root;
        internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
        internal object _waitFor;
        internal int _steppedFrame = -1;
        internal bool _done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            _owner = owner;
            _root = routine;
            _stack.Push(routine);
        }

        internal override bool KeepWaiting
        {
            get { return !_done; }
        }

        internal void Stop()
        {
            _done = true;
            _owner._coroutines.Remove(this);
        }

        // Runs the routine until it yields something to wait for, or ends.
        internal void Step(int frame)
        {
            _steppedFrame = frame;
            _waitFor = null;
            while (!_done)
            {
                IEnumerator top = _stack.Peek();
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
                if (!moved)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                    {
                        Stop();
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator)
                {
                    _stack.Push((IEnumerator)current);
                    continue;
                }
                _waitFor = current;
                return;
            }
        }

        internal bool ReadyAt(int frame, bool endOfFrame)
        {
            if (_done)
            {
                return false;
            }
            if (_waitFor is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame || _steppedFrame == frame)
            {
                return false;
            }
            YieldInstruction instruction = _waitFor as YieldInstruction;
            return instruction == null || !instruction.KeepWaiting;
        }
    }
}
