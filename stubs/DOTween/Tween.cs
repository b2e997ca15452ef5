// Stand-in for DOTween (DG.Tweening): tweens, tweeners and sequences, with their setting and control extensions.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, position;
        internal int loops = 1;
        internal LoopType loopType;
        internal Ease ease = Ease.OutQuad;
        internal float overshoot = 1.70158f, period;
        internal bool isRelative, active = true, started, completed, sequenced;
        internal TweenCallback onComplete, onUpdate;
        internal AnimationCurve easeCurve;

        internal Tween(object target, float duration)
        {
            this.target = target;
            this.duration = duration;
            TweenManager.Add(this);
        }

        internal float FullDuration { get { return loops < 0 ? float.PositiveInfinity : delay + duration * loops; } }

        internal abstract void Startup();
        internal abstract void Apply(float easedValue, int loop);

        internal bool TargetDestroyed()
        {
            UnityEngine.Object o = target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        // Sends the tween to a time counted from its creation (delay included): eased value per loop, then OnUpdate, then OnComplete once.
        internal void Goto(float time)
        {
            position = time;
            if (time < delay) return;
            if (!started) { started = true; Startup(); }
            float t = time - delay, frac;
            int loop;
            bool done = false;
            if (duration <= 0) { loop = Math.Max(loops, 1) - 1; frac = 1; done = loops >= 0; }
            else
            {
                loop = (int)(t / duration);
                frac = t / duration - loop;
                if (loops >= 0 && loop >= loops) { loop = loops - 1; frac = 1; done = true; }
            }
            bool backwards = loopType == LoopType.Yoyo && loop % 2 == 1;
            Apply(Eased(backwards ? 1 - frac : frac), loop);
            Call(onUpdate);
            if (done && !completed) { completed = true; Call(onComplete); }
        }

        internal float Eased(float t) { return easeCurve != null ? easeCurve.Evaluate(t) : Easing.Evaluate(ease, t, overshoot, period); }

        internal static void Call(TweenCallback callback)
        {
            if (callback == null) return;
            try { callback(); }
            catch (Exception e) { Debug.LogWarning("DOTween: an error in a tween callback: " + e); }
        }

        internal void Complete()
        {
            if (!active || loops < 0) return;
            Goto(FullDuration);
            if (active && completed) Kill();
        }

        internal void Kill()
        {
            if (!active) return;
            active = false;
            TweenManager.Remove(this);
            OnKilled();
        }

        internal virtual void OnKilled() { }

        // Back to the start and playing again; a tweener shows its start value at once.
        internal virtual void Restart(bool includeDelay)
        {
            completed = false;
            position = includeDelay ? 0 : delay;
        }
    }

    public class Tweener : Tween
    {
        internal Action startup;
        internal Action<float, int> apply;
        internal TweenCallback<int> onWaypointChange;

        internal Tweener(object target, float duration) : base(target, duration) { }

        internal override void Startup() { if (startup != null) startup(); }

        internal override void Restart(bool includeDelay)
        {
            base.Restart(includeDelay);
            if (started) Apply(Eased(0), 0);
        }

        internal override void Apply(float easedValue, int loop) { apply(easedValue, loopType == LoopType.Incremental ? loop : 0); }

        internal static Tweener Float(object target, Func<float> get, Action<float> set, float end, float duration)
        {
            Tweener t = new Tweener(target, duration);
            float start = 0, change = 0;
            t.startup = () => { start = get(); change = t.isRelative ? end : end - start; };
            t.apply = (e, k) => set(start + change * (k + e));
            return t;
        }

        internal static Tweener Vector(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration)
        {
            Tweener t = new Tweener(target, duration);
            Vector3 start = default(Vector3), change = default(Vector3);
            t.startup = () => { start = get(); change = t.isRelative ? end : end - start; };
            t.apply = (e, k) => set(start + change * (k + e));
            return t;
        }
    }

    // Children run on the sequence's own (eased) clock; callbacks fire when that clock passes their place.
    public sealed class Sequence : Tween
    {
        sealed class Item { public Tween tween; public TweenCallback callback; public float at; }

        readonly List<Item> m_items = new List<Item>();
        internal float lastStart;
        float m_lastTime = -1;
        int m_lastLoop;

        internal Sequence() : base(null, 0) { ease = Ease.Linear; }

        internal override void Startup() { }

        internal void Add(Tween t, float at, bool setLast)
        {
            if (t == null || !t.active || t.sequenced) return;
            TweenManager.Remove(t);
            t.sequenced = true;
            if (t.loops < 0) t.loops = 1;
            m_items.Add(new Item { tween = t, at = at });
            if (setLast) lastStart = at;
            duration = Math.Max(duration, at + t.FullDuration);
        }

        internal void AddCallback(TweenCallback callback)
        {
            m_items.Add(new Item { callback = callback, at = duration });
        }

        internal override void Apply(float easedValue, int loop)
        {
            float time = easedValue * duration;
            if (loop != m_lastLoop)
            {
                m_lastLoop = loop;
                m_lastTime = -1;
                foreach (Item it in m_items) if (it.tween != null) it.tween.completed = false;
            }
            foreach (Item it in m_items)
            {
                if (!active) return;
                if (it.callback != null)
                {
                    if (m_lastTime < it.at && it.at <= time) Call(it.callback);
                    continue;
                }
                Tween t = it.tween;
                float local = time - it.at;
                if (!t.active || t.TargetDestroyed() || (local < 0 && !t.started) || (t.completed && local >= t.FullDuration)) continue;
                t.Goto(Math.Max(local, 0));
            }
            m_lastTime = time;
        }

        internal override void Restart(bool includeDelay)
        {
            base.Restart(includeDelay);
            m_lastLoop = 0;
            m_lastTime = -1;
            foreach (Item it in m_items) if (it.tween != null) it.tween.completed = false;
        }

        internal override void OnKilled()
        {
            foreach (Item it in m_items) if (it.tween != null) it.tween.active = false;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float overshoot) where T : Tween
        {
            if (t != null) { t.ease = ease; t.overshoot = overshoot; }
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease, float amplitude, float period) where T : Tween
        {
            if (t != null) { t.ease = ease; t.overshoot = amplitude; t.period = period; }
            return t;
        }

        public static T SetEase<T>(this T t, AnimationCurve curve) where T : Tween
        {
            if (t != null) t.easeCurve = curve;
            return t;
        }

        public static Tweener OnWaypointChange(this Tweener t, TweenCallback<int> action)
        {
            // This stub only stores the action, and nothing here ever calls onWaypointChange. In
            // DOTween, the callback fires on path tweens each time the current waypoint changes.
            if (t != null) t.onWaypointChange = action;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null && !t.sequenced) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
        {
            if (t != null && !t.sequenced) { t.loops = loops == 0 ? 1 : loops; t.loopType = loopType; }
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.started && !t.sequenced) t.delay = delay;
            return t;
        }

        public static T SetRelative<T>(this T t, bool isRelative = true) where T : Tween
        {
            if (t != null && !t.started) t.isRelative = isRelative;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onUpdate = action;
            return t;
        }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && s.active && !s.started) s.Add(t, s.duration, true);
            return s;
        }

        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && s.active && !s.started) s.Add(t, s.lastStart, false);
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && s.active && !s.started && callback != null) s.AddCallback(callback);
            return s;
        }
    }

    public static class TweenExtensions
    {
        // Kill(true) first sends the tween to its end, firing OnComplete.
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || !t.active || t.sequenced) return;
            if (complete) t.Complete();
            t.Kill();
        }
    }
}
