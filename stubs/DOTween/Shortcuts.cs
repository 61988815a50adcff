// Stand-in for DOTween (DG.Tweening): the Transform and UI Image shortcuts (DOScale, DOMove, DOFillAmount, ...).
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        static float L(float a, float b, float p) => p == 0f ? a : p == 1f ? b : a + (b - a) * p;

        static Vector3 L(Vector3 a, Vector3 b, float p) => new Vector3(L(a.x, b.x, p), L(a.y, b.y, p), L(a.z, b.z, p));

        static Vector3 Snap(Vector3 v, bool snapping) => snapping ? new Vector3(MathF.Round(v.x), MathF.Round(v.y), MathF.Round(v.z)) : v;

        // A tween from the value at start to a fixed end value.
        static TweenerCore<Vector3, Vector3, VectorOptions> To(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration, bool snapping = false)
        {
            Vector3 start = default;
            return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(), t, duration,
                () => start = get(), p => set(Snap(L(start, end, p), snapping)));
        }

        // Adds a relative amount on top of whatever else moves the value meanwhile.
        static Tweener By(Transform t, Func<Vector3> get, Action<Vector3> set, Vector3 by, float duration)
        {
            Vector3 origin = default, written = default;
            return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(), t, duration,
                () => origin = written = get(),
                p =>
                {
                    Vector3 d = get() - written;
                    // Outside moves smaller than 1e-3 on every axis are overwritten here on the
                    // next frame. DOTween's blendable move adds only its own per-frame change to
                    // the current position, so any outside change, however small, is kept.
                    if (Math.Abs(d.x) > 1e-3f || Math.Abs(d.y) > 1e-3f || Math.Abs(d.z) > 1e-3f) origin = origin + d;
                    written = L(origin, origin + by, p);
                    set(written);
                });
        }

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, float endValue, float duration)
            => To(target, () => target.localScale, v => target.localScale = v, new Vector3(endValue, endValue, endValue), duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOScale(this Transform target, Vector3 endValue, float duration)
            => To(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, () => target.position, v => target.position = v, endValue, duration, snapping);

        public static TweenerCore<Vector3, Vector3, VectorOptions> DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
            => To(target, () => target.localPosition, v => target.localPosition = v, endValue, duration, snapping);

        public static Tweener DOBlendableMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => By(target, () => target.position, v => target.position = Snap(v, snapping), byValue, duration);

        public static Tweener DOBlendableLocalMoveBy(this Transform target, Vector3 byValue, float duration, bool snapping = false)
            => By(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), byValue, duration);

        // Shakes the local position in x and y; ends exactly where it started.
        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            Vector3 start = default;
            return TweenManager.Add(new TweenerCore<Vector3, Vector3, VectorOptions>(), target, duration,
                () => start = target.localPosition,
                p =>
                {
                    if (p == 0f || p >= 1f) { target.localPosition = start; return; }
                    // The randomness argument is unused. The offset follows a fixed sine path in x
                    // and y that fades out linearly, whereas DOTween picks the shake direction at
                    // random within that many degrees.
                    float a = strength * (fadeOut ? 1f - p : 1f), k = 2f * MathF.PI * Math.Max(vibrato, 1) * p;
                    target.localPosition = Snap(start + new Vector3(a * MathF.Sin(k), a * MathF.Sin(1.7f * k + 1f), 0f), snapping);
                });
        }

        public static TweenerCore<Quaternion, Vector3, QuaternionOptions> DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Vector3 start = default, end = endValue;
            bool local = mode == RotateMode.LocalAxisAdd;
            return TweenManager.Add(new TweenerCore<Quaternion, Vector3, QuaternionOptions>(), target, duration,
                () =>
                {
                    start = local ? target.localEulerAngles : target.eulerAngles;
                    if (mode == RotateMode.WorldAxisAdd || local) end = start + endValue;
                },
                p =>
                {
                    Vector3 v = L(start, end, p);
                    if (mode == RotateMode.Fast && p != 1f)   // shortest way round, ends at the given angles
                        v = start + new Vector3(Delta(start.x, end.x), Delta(start.y, end.y), Delta(start.z, end.z)) * p;
                    if (local) target.localEulerAngles = v; else target.eulerAngles = v;
                });
        }

        static float Delta(float a, float b) => ((b - a) % 360f + 540f) % 360f - 180f;

        // Moves to endValue in numJumps arcs of the given height (world y).
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = default;
            int n = Math.Max(numJumps, 1);
            return TweenManager.Add(new Sequence(), target, duration,
                () => start = target.position,
                p =>
                {
                    float f = p * n - MathF.Floor(p * n);
                    float h = p == 0f || p == 1f ? 0f : jumpPower * 4f * f * (1f - f);
                    target.position = Snap(L(start, endValue, p) + new Vector3(0f, h, 0f), snapping);
                });
        }

        public static TweenerCore<float, float, FloatOptions> DOFillAmount(this Image target, float endValue, float duration)
        {
            float start = 0f, end = Math.Clamp(endValue, 0f, 1f);
            return TweenManager.Add(new TweenerCore<float, float, FloatOptions>(), target, duration,
                () => start = target.fillAmount, p => target.fillAmount = L(start, end, p));
        }

        public static TweenerCore<Color, Color, ColorOptions> DOFade(this Image target, float endValue, float duration)
        {
            float start = 0f;
            return TweenManager.Add(new TweenerCore<Color, Color, ColorOptions>(), target, duration,
                () => start = target.color.a,
                p => { Color c = target.color; c.a = L(start, endValue, p); target.color = c; });
        }
    }
}
