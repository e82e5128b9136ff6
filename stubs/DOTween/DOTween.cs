// Stand-in for DOTween's (DG.Tweening) DOTween class, enums and delegates, and its hidden updater component: a small working tween engine.
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    /// <summary>
    /// Only part of the library's Ease list: DOTween also has eases such as InOutCubic, InBounce
    /// and the elastic ones, which this stub lacks.
    /// </summary>
    public enum Ease { Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, OutQuart, OutCirc, InExpo, InBack }
    /// <summary>
    /// The library also has LoopType.Incremental, which is missing here.
    /// </summary>
    public enum LoopType { Restart, Yoyo }
    /// <summary>
    /// The library also offers FastBeyond360, WorldAxisAdd and LocalAxisAdd; this stub keeps only
    /// Fast.
    /// </summary>
    public enum RotateMode { Fast }

    public static class DOTween
    {
        static readonly List<Tween> tweens = new List<Tween>();
        static DOTweenComponent updater;

        // Registers a new tween; (re)creates the hidden updater when it is missing (e.g. after the engine was reset).
        internal static void Add(Tween t)
        {
            if (updater == null)
            {
                foreach (var old in tweens) old.Deactivate();
                tweens.Clear();
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                updater = go.AddComponent<DOTweenComponent>();
            }
            tweens.Add(t);
        }

        // Advances every playing top-level tween; tweens made this frame start moving next frame.
        internal static void Tick()
        {
            int frame = Time.frameCount;
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null && t.createdFrame < frame)
                    t.Update(t.independentUpdate ? Time.unscaledDeltaTime : Time.deltaTime);
            tweens.RemoveAll(t => !t.active || t.parent != null);
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        { return new TweenerCore<float>(null, getter, setter, endValue, duration, Lerp.Float, Lerp.FloatDist); }

        public static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        { return new TweenerCore<Vector3>(null, getter, setter, endValue, duration, Lerp.Vec3, Lerp.Vec3Dist); }

        // For the project's own Entity.DOColor (its colour is a Color property).
        public static Tweener To(DOGetter<Color> getter, DOSetter<Color> setter, Color endValue, float duration)
        { return new TweenerCore<Color>(null, getter, setter, endValue, duration, Lerp.Col, null); }

        public static Tweener To(DOSetter<float> setter, float startValue, float endValue, float duration)
        { return new TweenerCore<float>(null, () => startValue, setter, endValue, duration, Lerp.Float, Lerp.FloatDist); }

        public static Sequence Sequence() { return new Sequence(); }

        public static int KillAll(bool complete = false)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null) { t.Kill(complete); n++; }
            return n;
        }

        internal static int KillTarget(object target, bool complete)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
                if (t.active && t.parent == null && ReferenceEquals(t.target, target)) { t.Kill(complete); n++; }
            return n;
        }
    }
}

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    // The replacement's own hidden updater, kept on a DontDestroyOnLoad object.
    public class DOTweenComponent : MonoBehaviour
    {
        /// <summary>
        /// Ticks every tween from Update only, whereas the library's component also drives tweens
        /// set to run in LateUpdate or FixedUpdate.
        /// </summary>
        void Update() { DOTween.Tick(); }
    }

    internal static class Lerp
    {
        public static float Float(float a, float b, float t) { return a + (b - a) * t; }
        public static float FloatDist(float a, float b) { return Math.Abs(b - a); }
        public static Vector3 Vec3(Vector3 a, Vector3 b, float t) { return a + (b - a) * t; }
        public static float Vec3Dist(Vector3 a, Vector3 b) { return (b - a).magnitude; }
        public static Vector2 Vec2(Vector2 a, Vector2 b, float t) { return a + (b - a) * t; }
        public static float Vec2Dist(Vector2 a, Vector2 b) { return (b - a).magnitude; }
        public static Color Col(Color a, Color b, float t)
        { return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t); }

        public static float Ease(Ease e, float t)
        {
            switch (e)
            {
                case DG.Tweening.Ease.InSine: return 1 - (float)Math.Cos(t * Math.PI / 2);
                case DG.Tweening.Ease.OutSine: return (float)Math.Sin(t * Math.PI / 2);
                case DG.Tweening.Ease.InOutSine: return -((float)Math.Cos(Math.PI * t) - 1) / 2;
                case DG.Tweening.Ease.InQuad: return t * t;
                case DG.Tweening.Ease.OutQuad: return t * (2 - t);
                case DG.Tweening.Ease.InOutQuad: return t < 0.5f ? 2 * t * t : -1 + (4 - 2 * t) * t;
                case DG.Tweening.Ease.InCubic: return t * t * t;
                case DG.Tweening.Ease.OutCubic: { float u = t - 1; return u * u * u + 1; }
                case DG.Tweening.Ease.OutQuart: { float u = 1 - t; return 1 - u * u * u * u; }
                case DG.Tweening.Ease.OutCirc: { float u = t - 1; return (float)Math.Sqrt(Math.Max(0, 1 - u * u)); }
                case DG.Tweening.Ease.InExpo: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case DG.Tweening.Ease.InBack: return t * t * (2.70158f * t - 1.70158f);
                default: return t;
            }
        }
    }
}
