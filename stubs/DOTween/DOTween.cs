// Stand-in for DOTween (DG.Tweening): tweens over the engine stand-in's simulated time, ticked by a hidden "[DOTween]" object.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class DOTweenComponent : MonoBehaviour
    {
        void Update() { TweenManager.Update(Time.deltaTime); }
        void OnDestroy() { TweenManager.Detach(this); }
    }

    internal static class TweenManager
    {
        static readonly List<Tween> s_tweens = new List<Tween>();
        static DOTweenComponent s_component;

        internal static void Add(Tween t)
        {
            if (s_component == null)
            {
                if (!ReferenceEquals(s_component, null)) s_tweens.Clear();
                GameObject go = new GameObject("[DOTween]");
                s_component = go.AddComponent<DOTweenComponent>();
                UnityEngine.Object.DontDestroyOnLoad(go);
            }
            s_tweens.Add(t);
        }

        internal static void Remove(Tween t) { s_tweens.Remove(t); }

        internal static void Detach(DOTweenComponent c)
        {
            if (!ReferenceEquals(c, s_component)) return;
            s_tweens.Clear();
            s_component = null;
        }

        // Tweens created while this runs wait for the next frame; a finished tween is killed (auto-kill).
        internal static void Update(float dt)
        {
            foreach (Tween t in s_tweens.ToArray())
            {
                if (!t.active) continue;
                if (t.TargetDestroyed()) { t.Kill(); continue; }
                try { t.Goto(t.position + dt); }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: tween killed after an error in its target or setter: " + e.Message);
                    t.Kill();
                    continue;
                }
                if (t.active && t.completed) t.Kill();
            }
        }

        internal static int ForTarget(object target, Action<Tween> action)
        {
            int n = 0;
            foreach (Tween t in s_tweens.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target)) { action(t); n++; }
            }
            return n;
        }
    }

    internal static class Easing
    {
        const float HalfPi = (float)(Math.PI / 2), TwoPi = (float)(Math.PI * 2);

        // Out and InOut are mirrors of the family's In curve.
        internal static float Evaluate(Ease ease, float t, float overshoot, float period)
        {
            if (ease == Ease.Unset) ease = Ease.OutQuad;
            if (ease == Ease.Linear) return t;
            int family = (ease - Ease.InSine) / 3, kind = (ease - Ease.InSine) % 3;
            if (kind == 0) return In(family, t, overshoot, period);
            if (kind == 1) return 1 - In(family, 1 - t, overshoot, period);
            // InOut runs the family's In curve, scaled to half size, on each side and keeps the
            // overshoot as given. DOTween instead multiplies the overshoot by 1.525 for InOutBack.
            return t < 0.5f ? In(family, 2 * t, overshoot, period) / 2 : 1 - In(family, 2 - 2 * t, overshoot, period) / 2;
        }

        static float In(int family, float t, float s, float p)
        {
            switch (family)
            {
                case 0: return 1 - (float)Math.Cos(t * HalfPi);
                case 1: return t * t;
                case 2: return t * t * t;
                case 3: return t * t * t * t;
                case 4: return t * t * t * t * t;
                case 5: return t <= 0 ? 0 : (float)Math.Pow(2, 10 * (t - 1));
                case 6: return 1 - (float)Math.Sqrt(Math.Max(0, 1 - t * t));
                case 7:
                    if (t <= 0 || t >= 1) return t <= 0 ? 0 : 1;
                    if (p <= 0) p = 0.3f;
                    float a = s, shift;
                    if (a < 1) { a = 1; shift = p / 4; }
                    else shift = p / TwoPi * (float)Math.Asin(1 / a);
                    return -(a * (float)Math.Pow(2, 10 * (t - 1)) * (float)Math.Sin((t - 1 - shift) * TwoPi / p));
                case 8: return t * t * ((s + 1) * t - s);
                default: return 1 - OutBounce(1 - t);
            }
        }

        static float OutBounce(float t)
        {
            if (t < 1 / 2.75f) return 7.5625f * t * t;
            if (t < 2 / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
            if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
            t -= 2.625f / 2.75f;
            return 7.5625f * t * t + 0.984375f;
        }
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    public enum Ease
    {
        Unset, Linear,
        InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InQuart, OutQuart, InOutQuart, InQuint, OutQuint, InOutQuint, InExpo, OutExpo, InOutExpo,
        InCirc, OutCirc, InOutCirc, InElastic, OutElastic, InOutElastic, InBack, OutBack, InOutBack,
        InBounce, OutBounce, InOutBounce
    }

    public enum LoopType { Restart, Yoyo, Incremental }
    public enum PathType { Linear, CatmullRom }
    public enum PathMode { Ignore, Full3D, TopDown2D, Sidescroller2D }
    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public struct Color2
    {
        public Color ca, cb;
        public Color2(Color ca, Color cb) { this.ca = ca; this.cb = cb; }
    }

    public static class DOTween
    {
        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Float(null, () => getter(), x => setter(x), endValue, duration);
        }

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration)
        {
            Tweener t = new Tweener(null, duration);
            int start = 0, change = 0;
            t.startup = () => { start = getter(); change = t.isRelative ? endValue : endValue - start; };
            t.apply = (e, k) => setter((int)Math.Round(start + change * (k + e)));
            return t;
        }

        // Tweens only the alpha: the other channels are read back from the getter each step.
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return Tweener.Float(null, () => getter().a, a => { Color c = getter(); c.a = a; setter(c); }, endValue, duration);
        }

        public static Sequence Sequence() { return new Sequence(); }
    }
}
