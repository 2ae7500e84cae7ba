// Stand-in for Unity: coroutines and the yield instructions (null, WaitForSeconds, WaitForEndOfFrame, WWW, nested IEnumerator, Coroutine).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public void Reset() { }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        object m_wait;
        float m_until;
        int m_stepFrame;
        internal bool m_done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_owner = owner;
            m_root = routine;
            m_stack.Push(routine);
        }

        internal void stop()
        {
            m_done = true;
            m_owner.m_coroutines.Remove(this);
        }

        // Runs the routine until its next yield (nested enumerators run in place).
        internal void step()
        {
            m_stepFrame = StandIn.s_frame;
            while (!m_done)
            {
                IEnumerator top = m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { StandIn.report(e); stop(); return; }
                if (m_done) return;
                if (!moved)
                {
                    m_stack.Pop();
                    if (m_stack.Count == 0) { stop(); return; }
                    continue;
                }
                object cur = top.Current;
                if (cur is IEnumerator nested && !(cur is CustomYieldInstruction)) { m_stack.Push(nested); continue; }
                m_wait = cur;
                if (cur is WaitForSeconds w) m_until = Time.time + w.m_seconds;
                return;
            }
        }

        // Resumes the routine if what it waits for is over; endOfFrame is the pass after OnGUI.
        internal void resume(bool endOfFrame)
        {
            if (m_done) return;
            if (m_wait is WaitForEndOfFrame) { if (endOfFrame) step(); return; }
            if (endOfFrame || m_stepFrame == StandIn.s_frame) return;
            bool ready;
            switch (m_wait)
            {
                case WaitForSeconds _: ready = Time.time >= m_until - 1e-5f; break;
                case WWW www: ready = www.isDone; break;
                case Coroutine co: ready = co.m_done; break;
                case CustomYieldInstruction cy: ready = !cy.keepWaiting; break;
                // Any other yielded value, null included, resumes on the next frame's pass; Unity
                // instead holds some of its own instructions, such as an AsyncOperation until it
                // is done.
                default: ready = true; break;
            }
            if (ready) step();
        }
    }
}
