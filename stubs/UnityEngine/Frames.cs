// Stand-in for Unity's player loop, which can't be had here: game time, Start messages and coroutines,
// advanced frame by frame in game time by whoever plays Unity's part (the example, the tests).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Frames
    {
        internal static readonly List<Behaviour> starting = new List<Behaviour>();
        static readonly List<Coroutine> running = new List<Coroutine>();

        // Whether a Start or a coroutine still waits for a frame.
        public static bool Waiting => starting.Count > 0 || running.Count > 0;

        // One frame: game time moves on by deltaTime, then the Starts and the coroutines that are due run.
        public static void Run(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            Behaviour[] due = starting.ToArray();
            starting.Clear();
            foreach (Behaviour behaviour in due)
            {
                if (behaviour.live && !behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Send("Start");
                }
            }
            foreach (Coroutine coroutine in running.ToArray())
            {
                if (!coroutine.done && Time.time >= coroutine.resumeAt)
                    coroutine.Step();
            }
            running.RemoveAll(c => c.done);
        }

        // Forgets every Start and coroutine that waits, as a new scene would.
        public static void Clear()
        {
            starting.Clear();
            running.Clear();
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine coroutine = new Coroutine(owner, routine);
            coroutine.Step();
            running.Add(coroutine);
            return coroutine;
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        // Runs to the next yield; a coroutine ends with its object's deactivation, as in Unity.
        internal void Step()
        {
            if (!owner.gameObject.activeInHierarchy || !routine.MoveNext())
            {
                done = true;
                return;
            }
            resumeAt = routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
        }
    }
}
