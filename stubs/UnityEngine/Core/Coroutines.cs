// Stand-in for the game engine's (UnityEngine) coroutine types and yield instructions (Coroutine, WaitForSeconds..., AsyncOperation, WWW); the engine loop resumes them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        internal Engine.Wait wait;
        internal double until;
        internal int frame, tick;
        internal object waitObj;
        internal readonly List<Coroutine> waiters = new List<Coroutine>();
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double until = -1;
        readonly float waitTime;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (until < 0) until = Engine.realtime + waitTime;
                if (Engine.realtime < until) return true;
                until = -1;
                return false;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool done;
        /// <summary>
        /// This flag is stored but never read by the loop, so a load completes even while it is
        /// false; the engine holds the load at 0.9 progress until it turns true.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }

    // No network here: a page answers only if the host put it in Engine.WebPages and reachability is on.
    public class WWW : CustomYieldInstruction, System.IDisposable
    {
        public string text { get; }
        public string error { get; }
        public WWW(string url)
        {
            string page;
            if (Engine.Serves(url, out page)) text = page;
            else { text = ""; error = "Cannot resolve destination host"; }
        }
        /// <summary>
        /// The page is read in the constructor, so the request is already complete when first
        /// yielded, while the engine's WWW downloads in the background over later frames.
        /// </summary>
        public override bool keepWaiting { get { return false; } }
        public void Dispose() { }
    }
}
