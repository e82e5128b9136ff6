// Stand-in for DOTween's (DG.Tweening) Tween, Tweener and Sequence: a timeline with delay, loops, ease, callbacks and play state.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal Sequence parent;
        internal float duration, delay, elapsedDelay, full;
        internal int loops = 1, createdFrame, version;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal bool autoKill = true, independentUpdate, speedBased;
        internal bool active = true, isPlaying = true, isBackwards, isComplete, started, playedOnce;
        internal TweenCallback onComplete, onRewind;

        internal Tween() { createdFrame = Time.frameCount; DOTween.Add(this); }

        public float fullPosition { get { return full; } set { Goto(value, isPlaying); } }

        internal float Total { get { return loops < 0 ? float.PositiveInfinity : duration * loops; } }
        internal virtual bool Startup() { started = true; return true; }
        // Moves this tween's own timeline (inside one loop) from one local time to another.
        internal abstract void ApplyLocal(float from, float to, bool callbacks, bool zeroEnd);

        internal bool TargetDead() { var o = target as UnityEngine.Object; return !ReferenceEquals(o, null) && o == null; }

        internal static void Fire(TweenCallback cb)
        {
            if (cb == null) return;
            try { cb(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error inside a tween callback was caught: " + e); }
        }

        int LoopIndex(float f)
        {
            if (duration <= 0) return 0;
            int i = (int)Math.Floor(f / duration);
            if (loops >= 0 && i >= loops) i = loops - 1;
            return Math.Max(0, i);
        }

        float LocalIn(float f, int i)
        {
            if (duration <= 0) return 0;
            float l = Math.Min(duration, Math.Max(0, f - i * duration));
            return loopType == LoopType.Yoyo && (i & 1) == 1 ? duration - l : l;
        }

        // Goes to full position `to` (without delay); fires OnComplete and auto-kills when it reaches the end.
        internal int MoveTo(float to, bool callbacks, bool zeroEnd)
        {
            int v = ++version;
            float from = full;
            bool wasComplete = isComplete;
            full = to;
            isComplete = loops >= 0 && (duration > 0 ? to >= Total : zeroEnd);
            if (duration > 0 && to > from)
            {
                int i = LoopIndex(from), j = LoopIndex(to);
                for (; i < j; i++)
                {
                    float b = (i + 1) * duration;
                    ApplyLocal(LocalIn(from, i), LocalIn(b, i), callbacks, zeroEnd);
                    if (version != v || !active) return v;
                    // LoopType.Incremental gets no handling in this stub, so each loop plays the
                    // same values again, unlike DOTween, where each incremental loop carries on
                    // from where the previous loop ended.
                    if (loopType == LoopType.Restart) ApplyLocal(duration, 0, false, false);
                    from = b;
                }
                ApplyLocal(LocalIn(from, j), LocalIn(to, j), callbacks, zeroEnd);
            }
            else ApplyLocal(LocalIn(from, LoopIndex(from)), LocalIn(to, LoopIndex(to)), callbacks, zeroEnd);
            if (version != v || !active) return v;
            if (isComplete && !wasComplete)
            {
                isPlaying = false;
                Fire(onComplete);
                if (autoKill && active && version == v) Kill();
            }
            return v;
        }

        internal void Update(float dt)
        {
            if (!isPlaying) return;
            if (TargetDead()) { Kill(); return; }
            if (!isBackwards && elapsedDelay < delay)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                elapsedDelay = delay;
            }
            if (!started && !Startup()) return;
            float from = full;
            float to = isBackwards ? Math.Max(0, full - dt) : Math.Min(Total, full + dt);
            playedOnce = true;
            int v = MoveTo(to, true, !isBackwards);
            if (version != v || !active) return;
            if (isBackwards && to <= 0 && from > 0) { isPlaying = false; Fire(onRewind); }
        }

        // Places this tween (nested in a sequence) at time t of its slot.
        internal void SetChild(float t, bool forward)
        {
            if (!active || TargetDead()) return;
            if (!started) { if (!forward) return; if (!Startup()) return; }
            t = Math.Max(0, Math.Min(Total, t - delay));
            version++;
            float from = full;
            full = t;
            ApplyLocal(LocalIn(from, LoopIndex(from)), LocalIn(t, LoopIndex(t)), false, forward);
        }

        internal void Goto(float to, bool andPlay)
        {
            if (!active || (!started && !Startup())) return;
            elapsedDelay = delay;
            isPlaying = andPlay;
            to = Math.Max(0, Math.Min(Total, to));
            MoveTo(to, false, to > 0);
        }

        internal bool CanMove() { return isBackwards ? full > 0 || isComplete : !isComplete; }

        internal void Play() { if (active && CanMove()) isPlaying = true; }

        internal void Rewind(bool includeDelay)
        {
            if (!active) return;
            isPlaying = false;
            if (includeDelay) elapsedDelay = 0;
            bool moved = full > 0 || isComplete || !started;
            if (!started && !Startup()) return;
            int v = MoveTo(0, false, false);
            if (version == v && active && moved) Fire(onRewind);
        }

        internal void Restart(bool includeDelay)
        {
            if (!active) return;
            if (includeDelay) elapsedDelay = 0;
            if (!started && !Startup()) return;
            isBackwards = false;
            MoveTo(0, false, false);
            if (active) isPlaying = true;
        }

        internal void Complete()
        {
            if (!active || loops < 0 || (!started && !Startup())) return;
            elapsedDelay = delay;
            MoveTo(Total, false, true);
        }

        internal void Kill(bool complete = false)
        {
            if (!active) return;
            if (complete) Complete();
            Deactivate();
        }

        internal virtual void Deactivate() { active = false; isPlaying = false; version++; }
    }

    public abstract class Tweener : Tween { }

    public sealed class Sequence : Tween
    {
        sealed class Item { public float at, end; public Tween tween; public TweenCallback callback; }
        readonly List<Item> items = new List<Item>();
        float lastAt;

        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween t) { return Insert(duration, t); }
        public Sequence Join(Tween t) { return Insert(lastAt, t); }

        public Sequence Insert(float atPosition, Tween t)
        {
            t.parent = this;
            t.isPlaying = false;
            var it = new Item { at = atPosition, end = atPosition + t.delay + t.Total, tween = t };
            items.Add(it);
            duration = Math.Max(duration, it.end);
            lastAt = atPosition;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { at = duration, end = duration, callback = callback });
            return this;
        }

        public Sequence AppendInterval(float interval) { duration += interval; return this; }

        /// <summary>
        /// The sequence's own ease is never applied here, because child tweens receive the raw
        /// local time. DOTween differs: there, an ease set on a Sequence reshapes the whole
        /// timeline.
        /// </summary>
        internal override void ApplyLocal(float from, float to, bool callbacks, bool zeroEnd)
        {
            int v = version;
            if (to >= from)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var it = items[i];
                    if (it.tween == null)
                    {
                        if (callbacks && it.at > from && it.at <= to) { Fire(it.callback); if (version != v || !active) return; }
                    }
                    else if (it.at <= to && it.end >= from) it.tween.SetChild(to - it.at, true);
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var it = items[i];
                    if (it.tween != null && it.at <= from && it.end >= to) it.tween.SetChild(to - it.at, false);
                }
            }
        }

        internal override void Deactivate()
        {
            base.Deactivate();
            foreach (var it in items) if (it.tween != null) it.tween.Deactivate();
        }
    }
}

namespace DG.Tweening.Core
{
    // One value moved from its start (read when the tween first runs) to an end value.
    internal sealed class TweenerCore<T> : Tweener
    {
        readonly DOGetter<T> getter;
        readonly DOSetter<T> setter;
        readonly Func<T, T, float, T> lerp;
        readonly Func<T, T, float> distance;
        internal Func<T, T> adjustEnd;
        T start, end;

        internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T end, float duration, Func<T, T, float, T> lerp, Func<T, T, float> distance)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.end = end; this.duration = duration;
            this.lerp = lerp; this.distance = distance;
        }

        internal override bool Startup()
        {
            try
            {
                start = getter();
                if (adjustEnd != null) end = adjustEnd(start);
                if (speedBased) duration = duration > 0 ? distance(start, end) / duration : 0;
            }
            catch (Exception e) { Debug.LogWarning("DOTween: tween target failed, tween killed: " + e.Message); Kill(); return false; }
            started = true;
            return true;
        }

        internal override void ApplyLocal(float from, float to, bool callbacks, bool zeroEnd)
        {
            float p = duration > 0 ? to / duration : (zeroEnd ? 1 : 0);
            try { setter(lerp(start, end, Lerp.Ease(ease, p))); }
            catch (Exception e) { Debug.LogWarning("DOTween: tween target failed, tween killed: " + e.Message); Kill(); }
        }
    }
}
