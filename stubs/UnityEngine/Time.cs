// Stand-in for Unity's Time and yield instructions: a fixed 1/30 s step per frame scaled by timeScale.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        const float Step30 = 1f / 30f;
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float fixedTime { get; private set; }
        /// <summary>
        /// Simulated: it advances 1/30 s per frame rather than following the wall clock as in
        /// Unity.
        /// </summary>
        public static float realtimeSinceStartup => unscaledTime;
        public static int frameCount { get; private set; }
        internal static void Reset() { timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = fixedTime = 0f; frameCount = 0; }
        internal static void Step()
        {
            frameCount++;
            // Every frame counts as exactly 1/30 s, whatever real time passed; Unity measures the
            // frame's real duration.
            unscaledDeltaTime = Step30;
            deltaTime = Step30 * timeScale;
            time += deltaTime;
            unscaledTime += Step30;
            // fixedTime simply tracks time; Unity advances it in fixedDeltaTime steps.
            fixedTime = time;
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal enum Kind { Frame, Seconds, EndOfFrame, Fixed, Routine, Custom, Async }
        internal MonoBehaviour m_owner;
        internal IEnumerator m_root;
        internal string m_method;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal object m_wait;
        internal Kind m_kind;
        internal float m_until;
        internal int m_frame;
        internal bool m_done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float m_seconds;
        public WaitForSeconds(float seconds) { m_seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public sealed class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float m_until;
        public WaitForSecondsRealtime(float time) { m_until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < m_until;
    }

    public class AsyncOperation : YieldInstruction
    {
        internal string m_load;
        bool m_done;
        public bool allowSceneActivation = true;
        public bool isDone => m_done;
        public float progress => m_done ? 1f : m_load != null && !allowSceneActivation ? 0.9f : 0f;
        internal void Finish() => m_done = true;
    }
}
