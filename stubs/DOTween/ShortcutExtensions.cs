// Stand-in for DOTween's (DG.Tweening) shortcut extensions on engine components (Transform, RectTransform, Rigidbody2D, AudioSource, UI Image).
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        internal static Tweener Float(object target, DOGetter<float> g, DOSetter<float> s, float end, float duration)
        { return new TweenerCore<float>(target, g, s, end, duration, Lerp.Float, Lerp.FloatDist); }

        internal static Tweener Vec3(object target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 end, float duration)
        { return new TweenerCore<Vector3>(target, g, s, end, duration, Lerp.Vec3, Lerp.Vec3Dist); }

        internal static Tweener Col(object target, DOGetter<Color> g, DOSetter<Color> s, Color end, float duration)
        { return new TweenerCore<Color>(target, g, s, end, duration, Lerp.Col, null); }

        // Alpha only: the other channels stay as they are at each step.
        internal static Tweener Fade(object target, DOGetter<Color> g, DOSetter<Color> s, float end, float duration)
        { return Float(target, () => g().a, a => { var c = g(); c.a = a; s(c); }, end, duration); }

        public static int DOKill(this Component target, bool complete = false) { return DOTween.KillTarget(target, complete); }

        /// <summary>
        /// snapping is ignored in this stub, as in every shortcut here that takes it, unlike
        /// DOTween, where true rounds each value it sets to whole numbers.
        /// </summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return Vec3(target, () => target.position, v => target.position = v, endValue, duration); }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        { return Vec3(target, () => target.localPosition, v => target.localPosition = v, endValue, duration); }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        { return Float(target, () => target.localPosition.y, y => { var p = target.localPosition; p.y = y; target.localPosition = p; }, endValue, duration); }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        { return Vec3(target, () => target.localScale, v => target.localScale = v, endValue, duration); }

        /// <summary>
        /// mode is ignored in this stub and every rotation turns each axis the short way, unlike
        /// DOTween, where the other RotateMode values can turn past 360 degrees or add to the
        /// current rotation.
        /// </summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rotate(target, () => target.eulerAngles, v => target.eulerAngles = v, endValue, duration); }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        { return Rotate(target, () => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration); }

        // Fast mode: each angle turns the short way (at most 180 degrees).
        static Tweener Rotate(Transform target, DOGetter<Vector3> g, DOSetter<Vector3> s, Vector3 endValue, float duration)
        {
            var t = new TweenerCore<Vector3>(target, g, s, endValue, duration, Lerp.Vec3, Lerp.Vec3Dist);
            t.adjustEnd = a => new Vector3(a.x + Short(endValue.x - a.x), a.y + Short(endValue.y - a.y), a.z + Short(endValue.z - a.z));
            return t;
        }

        static float Short(float d) { d %= 360; return d > 180 ? d - 360 : d < -180 ? d + 360 : d; }

        // Blendable: adds only its own change each step, so several can move the same transform at once.
        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            var done = new Vector3();
            return Vec3(target, () => done, v => { target.position += v - done; done = v; }, byValue, duration);
        }

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
        {
            var done = new Vector3();
            return Vec3(target, () => done, v => { target.localPosition += v - done; done = v; }, byValue, duration);
        }

        // Swings around the start rotation with a decaying oscillation and ends back at the start.
        public static Tweener DOPunchRotation(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            bool init = false; var start = new Vector3();
            var t = Float(target, () => 0f, p =>
            {
                if (!init) { start = target.localRotation.eulerAngles; init = true; }
                float s = (float)Math.Sin(p * Math.PI * Math.Max(1, vibrato));
                if (s < 0) s *= elasticity;
                target.localRotation = Quaternion.Euler(start + punch * (s * (1 - p)));
            }, 1f, duration);
            return t.SetEase(Ease.Linear);
        }

        // Random offsets within strength around the start local position (shrinking if fadeOut); ends back at the start.
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            // randomness is ignored in this stub and each step draws every axis independently at
            // random, unlike DOTween, which uses randomness to limit how far each shake direction
            // may turn from the previous one.
            bool init = false; var start = new Vector3();
            var t = Float(target, () => 0f, p =>
            {
                if (!init) { start = target.localPosition; init = true; }
                float k = p >= 1 || p <= 0 ? 0 : fadeOut ? 1 - p : 1;
                target.localPosition = start + new Vector3(strength.x * UnityEngine.Random.Range(-1f, 1f), strength.y * UnityEngine.Random.Range(-1f, 1f), strength.z * UnityEngine.Random.Range(-1f, 1f)) * k;
            }, 1f, duration);
            return t.SetEase(Ease.Linear);
        }

        public static Tweener DOAnchorPosY(this RectTransform target, float endValue, float duration, bool snapping = false)
        { return Float(target, () => target.anchoredPosition.y, y => { var p = target.anchoredPosition; p.y = y; target.anchoredPosition = p; }, endValue, duration); }

        public static Tweener DOMove(this Rigidbody2D target, Vector2 endValue, float duration, bool snapping = false)
        { return new TweenerCore<Vector2>(target, () => target.position, v => target.MovePosition(v), endValue, duration, Lerp.Vec2, Lerp.Vec2Dist); }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        { return Float(target, () => target.volume, v => target.volume = v, endValue, duration); }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        { return Fade(target, () => target.color, c => target.color = c, endValue, duration); }

        public static Tweener DOColor(this Image target, Color endValue, float duration)
        { return Col(target, () => target.color, c => target.color = c, endValue, duration); }
    }
}
