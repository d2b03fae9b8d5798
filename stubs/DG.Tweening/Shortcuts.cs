// Stand-in for the tween library's shortcut extensions on engine objects (Transform, Image, Text, SpriteRenderer).
using System;
using DG.Tweening.Core;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        /// A tween from the value the getter gives at start (after any delay) to end; From() swaps the two.
        internal static Tweener Make<T>(object target, float duration, Func<T> get, Action<T> set, T end, Func<T, T, float, T> lerp)
        {
            Tweener tw = new Tweener { target = target, duration = duration };
            T a = default(T), b = end;
            bool from = false;
            tw.capture = () =>
            {
                if (!from)
                {
                    a = get();
                }
            };
            tw.apply = p => set(lerp(a, b, p));
            tw.makeFrom = () =>
            {
                from = true;
                a = end;
                b = get();
                set(a);
            };
            return TweenManager.Add(tw);
        }

        /// A tween that applies its own function of the start value and the progress.
        static Tweener Custom<T>(object target, float duration, Func<T> get, Action<T> set, Func<T, float, T> at)
        {
            Tweener tw = new Tweener { target = target, duration = duration };
            T a = default(T);
            tw.capture = () => a = get();
            tw.apply = p => set(at(a, p));
            return TweenManager.Add(tw);
        }

        internal static float Lerp(float a, float b, float p) { return a + (b - a) * p; }

        static Vector3 Lerp(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }

        /// <summary>
        /// snapping is ignored in this stub, unlike DOTween, where true rounds the tweened values
        /// to whole numbers; the same holds for the other move and shake shortcuts here.
        /// </summary>
        public static Tweener DOMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(t, duration, () => t.position, v => t.position = v, endValue, Lerp);
        }

        public static Tweener DOMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Make(t, duration, () => t.position.x, x => { Vector3 v = t.position; v.x = x; t.position = v; }, endValue, Lerp);
        }

        public static Tweener DOMoveY(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Make(t, duration, () => t.position.y, y => { Vector3 v = t.position; v.y = y; t.position = v; }, endValue, Lerp);
        }

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration, bool snapping = false)
        {
            return Make(t, duration, () => t.localPosition, v => t.localPosition = v, endValue, Lerp);
        }

        public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration, bool snapping = false)
        {
            return Make(t, duration, () => t.localPosition.x, x => { Vector3 v = t.localPosition; v.x = x; t.localPosition = v; }, endValue, Lerp);
        }

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return Make(t, duration, () => t.localScale, v => t.localScale = v, endValue, Lerp);
        }

        public static Tweener DOScale(this Transform t, float endValue, float duration)
        {
            return t.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// Fast takes the shortest way to the world rotation; LocalAxisAdd turns the local rotation by endValue.
        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                return Custom(t, duration, () => t.localRotation, q => t.localRotation = q, (a, p) => a * Quaternion.Euler(endValue * p));
            }
            Quaternion end = Quaternion.Euler(endValue);
            return Custom(t, duration, () => t.rotation, q => t.rotation = q, (a, p) => Quaternion.Slerp(a, end, p));
        }

        /// <summary>
        /// mode is ignored here, so every call slerps the short way to endValue, unlike DOTween,
        /// where LocalAxisAdd and the other modes change the path of the turn.
        /// </summary>
        public static Tweener DOLocalRotate(this Transform t, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Quaternion end = Quaternion.Euler(endValue);
            return Custom(t, duration, () => t.localRotation, q => t.localRotation = q, (a, p) => Quaternion.Slerp(a, end, p));
        }

        /// Turns by byValue in steps, so that it adds up with other rotations running at the same time.
        public static Tweener DOBlendableRotateBy(this Transform t, Vector3 byValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            float done = 0f;
            return Custom(t, duration, () => done = 0f, _ => { }, (_, p) =>
            {
                t.rotation = t.rotation * Quaternion.Euler(byValue * (p - done));
                done = p;
                return 0f;
            });
        }

        /// Scales towards start + punch and springs back vibrato times, ending at the start scale.
        public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1f)
        {
            return Custom(t, duration, () => t.localScale, v => t.localScale = v, (a, p) =>
            {
                float s = (float)Math.Sin(Math.PI * vibrato * p) * (1f - p);
                return a + punch * (s < 0f ? s * elasticity : s);
            });
        }

        public static Tweener DOShakePosition(this Transform t, float duration, float strength = 1f, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            return t.DOShakePosition(duration, new Vector3(strength, strength, 0f), vibrato, randomness, snapping, fadeOut);
        }

        /// Shakes the local position through vibrato points a second (a fixed pattern), ending where it started.
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f, bool snapping = false, bool fadeOut = true)
        {
            int steps = Math.Max(2, (int)(vibrato * duration));
            Func<int, Vector3> offset = k =>
            {
                if (k <= 0 || k >= steps)
                {
                    return Vector3.zero;
                }
                double angle = k * (180.0 - randomness * 0.5) * Math.PI / 180.0;
                float fade = fadeOut ? 1f - (float)k / steps : 1f;
                return new Vector3(strength.x * (float)Math.Cos(angle), strength.y * (float)Math.Sin(angle), 0f) * fade;
            };
            return Custom(t, duration, () => t.localPosition, v => t.localPosition = v, (a, p) =>
            {
                float f = p * steps;
                int k = Math.Min((int)f, steps);
                return a + Lerp(offset(k), offset(k + 1), f - k);
            });
        }

        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }
    }

    public static class DOTweenModuleUI
    {
        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, ShortcutExtensions.Lerp);
        }

        public static Tweener DOFade(this Text target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, ShortcutExtensions.Lerp);
        }
    }

    public static class DOTweenModuleSprite
    {
        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return ShortcutExtensions.Make(target, duration, () => target.color.a, a => { Color c = target.color; c.a = a; target.color = c; }, endValue, ShortcutExtensions.Lerp);
        }
    }
}
