// Stand-in for DOTween (DG.Tweening): the DO... shortcuts on engine components (moves, scales, rotations, punches, shakes, paths, jumps, fades) and DOKill/DOComplete/DORestart by target.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweener.Vector(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(target, () => target.position.x, x => { Vector3 p = target.position; p.x = Snap(x, snapping); target.position = p; }, endValue, duration);
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(target, () => target.position.y, y => { Vector3 p = target.position; p.y = Snap(y, snapping); target.position = p; }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Tweener.Vector(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(target, () => target.localPosition.x, x => { Vector3 p = target.localPosition; p.x = Snap(x, snapping); target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Tweener.Float(target, () => target.localPosition.y, y => { Vector3 p = target.localPosition; p.y = Snap(y, snapping); target.localPosition = p; }, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Tweener.Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.localScale.x, x => { Vector3 s = target.localScale; s.x = x; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.localScale.y, y => { Vector3 s = target.localScale; s.y = y; target.localScale = s; }, endValue, duration);
        }

        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, false, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, true, endValue, duration, mode);
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            return Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false)
        {
            return Punch(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), punch, duration, vibrato, elasticity);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return target.DOShakeRotation(duration, new Vector3(strength, strength, strength), vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            return Shake(target, () => target.localEulerAngles, v => target.localEulerAngles = v, strength, duration, vibrato, randomness, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, float strength = 1, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return target.DOShakePosition(duration, new Vector3(strength, strength, strength), vibrato, randomness, snapping, fadeOut);
        }

        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return Shake(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), strength, duration, vibrato, randomness, fadeOut);
        }

        // The camera shakes on its plane: z is left alone.
        public static Tweener DOShakePosition(this Camera target, float duration, float strength = 3, int vibrato = 10, float randomness = 90, bool fadeOut = true)
        {
            Transform tr = target.transform;
            return Shake(target, () => tr.localPosition, v => tr.localPosition = v, new Vector3(strength, strength, 0), duration, vibrato, randomness, fadeOut);
        }

        /// <summary>
        /// pathMode and gizmoColor are accepted but never passed on in this stub. In DOTween,
        /// gizmoColor only tints the path drawn in the editor.
        /// </summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(target, () => target.position, v => target.position = v, path, duration, pathType, resolution);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear, PathMode pathMode = PathMode.Full3D, int resolution = 10, Color? gizmoColor = null)
        {
            return Path(target, () => target.localPosition, v => target.localPosition = v, path, duration, pathType, resolution);
        }

        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.position, v => target.position = Snap(v, snapping), endValue, jumpPower, numJumps, duration);
        }

        public static Sequence DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            return Jump(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, jumpPower, numJumps, duration);
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return Tweener.Float(target, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, duration);
        }

        public static Tweener DOColor(this LineRenderer target, Color2 startValue, Color2 endValue, float duration)
        {
            return Tweener.Float(target, () => 0f, x => target.SetColors(Lerp(startValue.ca, endValue.ca, x), Lerp(startValue.cb, endValue.cb, x)), 1f, duration);
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return TweenManager.ForTarget(target, t => t.Kill(complete));
        }

        /// <summary>
        /// withCallbacks is ignored in this stub. In DOTween it decides, for sequences, whether
        /// their internal callbacks fire on completion.
        /// </summary>
        public static int DOComplete(this Component target, bool withCallbacks = false)
        {
            return TweenManager.ForTarget(target, t => t.Complete());
        }

        public static int DORestart(this Component target, bool includeDelay = true)
        {
            return TweenManager.ForTarget(target, t => t.Restart(includeDelay));
        }

        static Tweener Rotate(Transform tr, bool local, Vector3 end, float duration, RotateMode mode)
        {
            Tweener t = new Tweener(tr, duration);
            Quaternion q0 = default(Quaternion);
            Vector3 start = default(Vector3), change = default(Vector3);
            Action<Quaternion> set = q => { if (local) tr.localRotation = q; else tr.rotation = q; };
            t.startup = () =>
            {
                q0 = local ? tr.localRotation : tr.rotation;
                start = local ? tr.localEulerAngles : tr.eulerAngles;
                change = t.isRelative || mode >= RotateMode.WorldAxisAdd ? end : end - start;
                if (mode == RotateMode.Fast && !t.isRelative) change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
            };
            t.apply = (e, k) =>
            {
                Vector3 v = change * (k + e);
                if (mode == RotateMode.WorldAxisAdd) set(Quaternion.Euler(v) * q0);
                else if (mode == RotateMode.LocalAxisAdd) set(q0 * Quaternion.Euler(v));
                else set(Quaternion.Euler(start + v));
            };
            return t;
        }

        // n half-swings, each one weaker; elasticity scales the swings back past the start.
        static Tweener Punch(Component target, Func<Vector3> get, Action<Vector3> set, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Tweener t = new Tweener(target, duration);
            Vector3 start = default(Vector3);
            int n = Math.Max(1, (int)(vibrato * duration) - 1);
            elasticity = Math.Min(1, Math.Max(0, elasticity));
            t.startup = () => start = get();
            t.apply = (e, k) =>
            {
                float swing = (float)Math.Sin(Math.PI * n * e);
                if (swing < 0) swing *= elasticity;
                float fade = 1 - (float)Math.Floor(Math.Min(1, Math.Max(0, e)) * n) / n;
                set(start + punch * (swing * Math.Max(0, fade)));
            };
            return t;
        }

        // n swings alternating in sign, each axis a little shorter by a fixed pseudo-random amount within the randomness.
        static Tweener Shake(UnityEngine.Object target, Func<Vector3> get, Action<Vector3> set, Vector3 strength, float duration, int vibrato, float randomness, bool fadeOut)
        {
            Tweener t = new Tweener(target, duration);
            Vector3 start = default(Vector3);
            int n = Math.Max(2, (int)(vibrato * duration));
            float spread = Math.Min(180, Math.Abs(randomness)) / 360f;
            t.startup = () => start = get();
            t.apply = (e, k) =>
            {
                if (e >= 1) { set(start); return; }
                e = Math.Max(0, e);
                int i = Math.Min((int)(e * n), n - 1);
                float swing = Math.Abs((float)Math.Sin(Math.PI * n * e)) * (i % 2 == 0 ? 1 : -1) * (fadeOut ? 1 - (float)i / n : 1);
                // The per-axis shortening comes from Hash of the swing index, so every shake with
                // the same swing count follows the same pattern. DOTween picks new random
                // directions for each shake.
                Vector3 dir = new Vector3(1 - spread * Hash(i, 1), 1 - spread * Hash(i, 2), 1 - spread * Hash(i, 3));
                set(start + new Vector3(strength.x * dir.x, strength.y * dir.y, strength.z * dir.z) * swing);
            };
            return t;
        }

        // Waypoints start at the current position; the target moves at constant speed along the (sampled) curve.
        static Tweener Path(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3[] path, float duration, PathType type, int resolution)
        {
            Tweener t = new Tweener(target, duration);
            Vector3[] samples = null;
            float[] lengths = null;
            int steps = 1, waypoint = -1;
            t.startup = () =>
            {
                List<Vector3> p = new List<Vector3> { get() };
                if (path != null) p.AddRange(path);
                int last = p.Count - 1;
                steps = type == PathType.Linear ? 1 : Math.Max(1, resolution);
                samples = new Vector3[last * steps + 1];
                lengths = new float[samples.Length];
                samples[0] = p[0];
                for (int i = 0; i < last; i++)
                {
                    for (int s = 1; s <= steps; s++)
                    {
                        int j = i * steps + s;
                        samples[j] = type == PathType.Linear ? p[i + 1] : CatmullRom(p[Math.Max(i - 1, 0)], p[i], p[i + 1], p[Math.Min(i + 2, last)], (float)s / steps);
                        lengths[j] = lengths[j - 1] + Length(samples[j] - samples[j - 1]);
                    }
                }
            };
            t.apply = (e, k) =>
            {
                float total = lengths[lengths.Length - 1], d = Math.Min(1, Math.Max(0, e)) * total;
                int j = 1;
                while (j < lengths.Length - 1 && lengths[j] < d) j++;
                int reached = d >= total ? (lengths.Length - 1) / steps : (j - 1) / steps;
                if (reached != waypoint && t.onWaypointChange != null) { waypoint = reached; t.onWaypointChange(reached); }
                if (lengths.Length == 1 || total <= 0) { set(samples[samples.Length - 1]); return; }
                float seg = lengths[j] - lengths[j - 1];
                set(samples[j - 1] + (samples[j] - samples[j - 1]) * (seg > 0 ? (d - lengths[j - 1]) / seg : 1));
            };
            return t;
        }

        // Straight line to the end, plus numJumps parabolas of height jumpPower on y.
        static Sequence Jump(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float jumpPower, int numJumps, float duration)
        {
            Tweener t = new Tweener(target, duration);
            t.ease = Ease.Linear;
            Vector3 start = default(Vector3);
            numJumps = Math.Max(1, numJumps);
            t.startup = () => start = get();
            t.apply = (e, k) =>
            {
                float s = e * numJumps;
                s -= (float)Math.Floor(s);
                Vector3 p = start + (end - start) * e;
                p.y += jumpPower * 4 * s * (1 - s);
                set(p);
            };
            Sequence seq = new Sequence();
            seq.target = target;
            seq.ease = Ease.OutQuad;
            seq.Add(t, 0, true);
            return seq;
        }

        static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float u)
        {
            return (p1 * 2 + (p2 - p0) * u + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (u * u) + (p1 * 3 - p0 - p2 * 3 + p3) * (u * u * u)) * 0.5f;
        }

        static float Length(Vector3 v) { return (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z); }

        static float Shortest(float angle)
        {
            angle %= 360;
            return angle > 180 ? angle - 360 : angle < -180 ? angle + 360 : angle;
        }

        static float Hash(int i, int axis)
        {
            double h = Math.Sin(i * 12.9898 + axis * 78.233) * 43758.5453;
            return (float)(h - Math.Floor(h));
        }

        static float Snap(float v, bool snapping) { return snapping ? (float)Math.Round(v) : v; }
        static Vector3 Snap(Vector3 v, bool snapping) { return snapping ? new Vector3(Snap(v.x, true), Snap(v.y, true), Snap(v.z, true)) : v; }

        static Color Lerp(Color a, Color b, float x)
        {
            return new Color(a.r + (b.r - a.r) * x, a.g + (b.g - a.g) * x, a.b + (b.b - a.b) * x, a.a + (b.a - a.a) * x);
        }
    }
}
