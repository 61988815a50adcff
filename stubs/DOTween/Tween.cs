// Stand-in for DOTween (DG.Tweening): tween types, settings and the per-frame tween manager.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these fourteen eases exist in this stub, a subset of DOTween's Ease list, so code that
    /// names any other ease does not compile against it.
    /// </summary>
    public enum Ease { Linear, InOutSine, InQuad, OutQuad, OutCubic, InQuart, OutQuint, InExpo, OutCirc, OutElastic, InBack, OutBack, InOutBack, OutBounce }

    public enum LoopType { Restart, Yoyo, Incremental }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    /// <summary>
    /// Kill is the only control this stub offers. DOTween also provides Play, Pause, Restart and
    /// Complete for a tween, and none of them exists here.
    /// </summary>
    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, delay, elapsed;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease ease = Ease.OutQuad;
        internal TweenCallback onComplete;
        internal Action begin;          // takes the start value when the tween starts playing
        internal Action<float> apply;   // sets the value at a progress: 0 = start, 1 = end (n = n-th increment)
        internal bool active = true, started;

        internal Tween() { }

        public void Kill(bool complete = false)
        {
            if (complete && active && !(target == null)) Finish();
            active = false;
        }

        internal void Step(float dt)
        {
            if (target == null) { active = false; return; }   // safe mode: target destroyed, drop silently
            elapsed += dt;
            if (!started)
            {
                if (elapsed < delay - Eps) return;
                elapsed = Math.Max(0f, elapsed - delay);
                started = true;
                begin();
            }
            if (loops >= 0 && elapsed >= duration * loops - Eps) { Finish(); return; }
            if (duration <= 0f) { apply(1f); return; }
            int i = (int)(elapsed / duration);
            float u = elapsed / duration - i;
            apply(loopType == LoopType.Yoyo && i % 2 == 1 ? Evaluate(ease, 1f - u)
                : loopType == LoopType.Incremental ? i + Evaluate(ease, u) : Evaluate(ease, u));
        }

        void Finish()
        {
            active = false;
            if (!started) { started = true; begin(); }
            int n = Math.Max(loops, 1);
            apply(loopType == LoopType.Yoyo ? n % 2 : loopType == LoopType.Incremental ? n : 1f);
            if (onComplete == null) return;
            try { onComplete(); }
            catch (Exception e) { TweenManager.Report(e); }
        }

        const float Eps = 1e-4f;
        const float S = 1.70158f;

        internal static float Evaluate(Ease e, float t)
        {
            float u = 1f - t;
            switch (e)
            {
                case Ease.InOutSine: return -(MathF.Cos(MathF.PI * t) - 1f) / 2f;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return 1f - u * u;
                case Ease.OutCubic: return 1f - u * u * u;
                case Ease.InQuart: return t * t * t * t;
                case Ease.OutQuint: return 1f - u * u * u * u * u;
                case Ease.InExpo: return t <= 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f));
                case Ease.OutCirc: return MathF.Sqrt(1f - u * u);
                case Ease.OutElastic: return t <= 0f || t >= 1f ? t : MathF.Pow(2f, -10f * t) * MathF.Sin((t * 10f - 0.75f) * (2f * MathF.PI / 3f)) + 1f;
                case Ease.InBack: return t * t * ((S + 1f) * t - S);
                case Ease.OutBack: return 1f + u * u * ((S + 1f) * -u + S);
                case Ease.InOutBack:
                    {
                        float s = S * 1.525f, x = 2f * t;
                        return t < 0.5f ? x * x * ((s + 1f) * x - s) / 2f : ((x - 2f) * (x - 2f) * ((s + 1f) * (x - 2f) + s) + 2f) / 2f;
                    }
                case Ease.OutBounce:
                    if (t < 1f / 2.75f) return 7.5625f * t * t;
                    if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
                    if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
                    t -= 2.625f / 2.75f; return 7.5625f * t * t + 0.984375f;
                default: return t;
            }
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() { }
    }

    /// <summary>
    /// Unlike DOTween's Sequence, this one has no Append, Join or Insert. It only carries the
    /// single tween that DOJump builds.
    /// </summary>
    public sealed class Sequence : Tween
    {
        internal Sequence() { ease = Ease.Linear; }
    }

    // Ticks every live tween once a frame with Time.deltaTime (hooked on the engine stand-in's FrameUpdate).
    internal static class TweenManager
    {
        static readonly List<Tween> live = new List<Tween>();

        static TweenManager() { Engine.FrameUpdate += Tick; }

        internal static T Add<T>(T t, UnityEngine.Object target, float duration, Action begin, Action<float> apply) where T : Tween
        {
            t.target = target; t.duration = duration; t.begin = begin; t.apply = apply;
            live.Add(t);
            return t;
        }

        static void Tick()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in live.ToArray())   // tweens made inside callbacks start next frame
            {
                if (!t.active) continue;
                try { t.Step(dt); }
                catch (Exception e) { t.active = false; Report(e); }
            }
            live.RemoveAll(t => !t.active);
        }

        internal static void Report(Exception e)
        {
            Debug.Log("DOTween callback error: " + e);
            Engine.Errors?.Add(e);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease; return t; }

        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }

        public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops < -1 ? -1 : loops == 0 ? 1 : loops; return t; }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loopType = loopType; return t.SetLoops(loops); }
    }
}

namespace DG.Tweening.Core
{
    public sealed class TweenerCore<T1, T2, TPlugOptions> : Tweener where TPlugOptions : struct
    {
        internal TweenerCore() { }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { }
    public struct FloatOptions { }
    public struct ColorOptions { }
    public struct QuaternionOptions { }
}
