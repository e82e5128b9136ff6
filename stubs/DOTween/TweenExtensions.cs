// Stand-in for DOTween's (DG.Tweening) TweenSettingsExtensions and TweenExtensions: chained settings, playback control and yield instructions.
using System;
using UnityEngine;

namespace DG.Tweening
{
    public static class TweenSettingsExtensions
    {
        /// <summary>
        /// These settings throw on a null tween and still change a killed one in this stub. DOTween
        /// differs: there, a null or inactive tween is returned unchanged.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }
        public static T SetLoops<T>(this T t, int loops) where T : Tween { return t.SetLoops(loops, t.loopType); }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t.started) return t;
            t.loops = loops == 0 ? 1 : loops < 0 ? -1 : loops;
            t.loopType = loopType;
            return t;
        }
        public static T SetDelay<T>(this T t, float delay) where T : Tween { if (!t.started) t.delay = delay; return t; }
        /// <summary>
        /// This stub applies autoKill even after the tween has started. DOTween differs: there,
        /// SetAutoKill has no effect once the tween has started.
        /// </summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion) where T : Tween { t.autoKill = autoKillOnCompletion; return t; }
        public static T SetUpdate<T>(this T t, bool isIndependentUpdate) where T : Tween { t.independentUpdate = isIndependentUpdate; return t; }
        public static T SetSpeedBased<T>(this T t, bool isSpeedBased = true) where T : Tween { if (!t.started) t.speedBased = isSpeedBased; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
        public static T OnRewind<T>(this T t, TweenCallback action) where T : Tween { t.onRewind = action; return t; }
    }

    public static class TweenExtensions
    {
        public static T Play<T>(this T t) where T : Tween { t.Play(); return t; }
        public static T Pause<T>(this T t) where T : Tween { t.isPlaying = false; return t; }
        public static void PlayForward(this Tween t) { t.isBackwards = false; t.Play(); }
        public static void PlayBackwards(this Tween t) { t.isBackwards = true; t.Play(); }
        public static void Restart(this Tween t, bool includeDelay = true) { t.Restart(includeDelay); }
        public static void Rewind(this Tween t, bool includeDelay = true) { t.Rewind(includeDelay); }
        public static void Complete(this Tween t) { t.Complete(); }
        public static void Kill(this Tween t, bool complete = false) { t.Kill(complete); }
        public static bool IsPlaying(this Tween t) { return t.active && t.isPlaying; }
        public static bool IsActive(this Tween t) { return t != null && t.active; }

        // Ends when the tween completes or is killed.
        public static CustomYieldInstruction WaitForCompletion(this Tween t) { return new TweenWait(() => t.active && !t.isComplete); }
        // Ends when the tween, once played, is back at its start, or is killed.
        public static CustomYieldInstruction WaitForRewind(this Tween t) { return new TweenWait(() => t.active && (!t.playedOnce || t.full > 0)); }
    }

    internal sealed class TweenWait : CustomYieldInstruction
    {
        readonly Func<bool> wait;
        public TweenWait(Func<bool> wait) { this.wait = wait; }
        public override bool keepWaiting { get { return wait(); } }
    }
}
