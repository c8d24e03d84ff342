// Stand-in for DOTween (DG.Tweening): tweens and sequences on the engine's frame clock, played by
// a kept "[DOTween]" object. A tween starts on the frame after it is made: it waits its delay,
// calls OnStart, moves the value from where it is then to the end value over its duration, then
// calls OnComplete. Eases are all played as linear. A tween whose target is destroyed stops.
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only three of DOTween's Ease values exist in this stub.
    /// </summary>
    public enum Ease
    {
        Linear,
        OutBack,
        OutBounce
    }

    public abstract class Tween
    {
        internal readonly long born = Engine.frame;
        internal Object target;
        internal float delay;
        internal bool started;
        internal TweenCallback onStart, onComplete;

        internal virtual bool Alive => target is null || target;

        /// <summary>Moves the tween on by dt; true once it has completed.</summary>
        internal abstract bool Advance(float dt);
    }

    public sealed class Tweener : Tween
    {
        private readonly float duration;
        private readonly Func<Action<float>> begin;
        private Action<float> apply;
        private float elapsed;

        internal Tweener(Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = duration;
            this.begin = begin;
        }

        internal override bool Advance(float dt)
        {
            if (!started)
            {
                delay -= dt;
                if (delay > 1e-6f)
                {
                    return false;
                }
                started = true;
                apply = begin();
                onStart?.Invoke();
                dt = 0;
            }
            elapsed += dt;
            float t = duration <= 0 ? 1 : Math.Min(1, elapsed / duration);
            apply(t);
            if (t < 1)
            {
                return false;
            }
            onComplete?.Invoke();
            return true;
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> items = new List<Tween>();
        private int index;

        internal override bool Alive => index >= items.Count || items[index].Alive;

        /// <summary>The tween plays after the ones before it, as part of this sequence.</summary>
        public Sequence Append(Tween t)
        {
            DOTween.Runner().tweens.Remove(t);
            items.Add(t);
            return this;
        }

        internal override bool Advance(float dt)
        {
            if (!started)
            {
                started = true;
                onStart?.Invoke();
            }
            for (; index < items.Count; index++, dt = 0)
            {
                if (!items[index].Advance(dt))
                {
                    return false;
                }
            }
            onComplete?.Invoke();
            return true;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence() => Play(new Sequence());

        internal static T Play<T>(T t) where T : Tween
        {
            Runner().tweens.Add(t);
            return t;
        }

        internal static DOTweenComponent Runner()
        {
            GameObject go = Engine.Objects.FirstOrDefault(g => g.name == "[DOTween]");
            if (go == null)
            {
                go = new GameObject("[DOTween]");
                go.AddComponent<DOTweenComponent>();
                Object.DontDestroyOnLoad(go);
            }
            return go.GetComponent<DOTweenComponent>();
        }
    }

    internal class DOTweenComponent : MonoBehaviour
    {
        internal readonly List<Tween> tweens = new List<Tween>();

        private void Update()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (!t.Alive || (t.born < Engine.frame && tweens.Contains(t) && t.Advance(Time.deltaTime)))
                {
                    tweens.Remove(t);
                }
            }
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            t.delay = delay;
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener To(Object target, float duration, Func<Action<float>> begin) => DOTween.Play(new Tweener(target, duration, begin));

        private static Color Lerp(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            To(target, duration, () =>
            {
                Vector3 from = target.localScale;
                return t => target.localScale = from + (endValue - from) * t;
            });

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(new Vector3(endValue, endValue, endValue), duration);

        public static Tweener DOScale(this TextMeshProUGUI target, float endValue, float duration) =>
            target.transform.DOScale(endValue, duration);

        /// <summary>Shakes the scale by punch, fading out, and ends at the scale it started from.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato, float elasticity) =>
            To(target, duration, () =>
            {
                Vector3 from = target.localScale;
                // Elasticity is ignored here: the shake is a sine of vibrato half-waves fading to
                // zero, whereas DOTween also uses elasticity to set how far the scale swings back
                // past its start.
                return t => target.localScale = from + punch * ((float)Math.Sin(t * Math.PI * vibrato) * (1 - t));
            });

        public static int DOKill(this Transform target)
        {
            // Only Transforms have DOKill in this stub; DOTween offers it on any Component, with
            // an optional flag to complete the tweens first.
            return DOTween.Runner().tweens.RemoveAll(t => t.target == target);
        }

        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            target.DOColor(endValue, "_Color", duration);

        public static Tweener DOColor(this Material target, Color endValue, string property, float duration) =>
            To(target, duration, () =>
            {
                Color from = target.GetColor(property);
                return t => target.SetColor(property, Lerp(from, endValue, t));
            });

        public static Tweener DOFade(this Image target, float endValue, float duration) =>
            To(target, duration, () =>
            {
                Color from = target.color;
                return t => target.color = Lerp(from, new Color(from.r, from.g, from.b, endValue), t);
            });

        public static Tweener DOFillAmount(this Image target, float endValue, float duration) =>
            To(target, duration, () =>
            {
                float from = target.fillAmount;
                return t => target.fillAmount = from + (endValue - from) * t;
            });
    }
}
