// Stand-in for DOTween (DG.Tweening): a small tween engine, stepped once a frame by the Unity
// stand-in with scaled time. Tweens move linearly.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A tween plays by itself from its first update; once put into a sequence it plays only as a
    /// part of it, its own OnComplete still called.
    /// </summary>
    public abstract class Tween
    {
        internal float duration;
        internal int loops = 1;
        internal bool autoKill = true;
        internal TweenCallback onComplete;
        private bool isPlaying = true;
        private float elapsed;
        private int loopsDone;

        protected Tween()
        {
            DOTween.Play(this);
        }

        /// <summary>
        /// Sets what the tween shows at this time within one loop.
        /// </summary>
        internal abstract void Goto(float time);

        internal abstract void Rewind();

        public void Restart()
        {
            Rewind();
            elapsed = 0;
            loopsDone = 0;
            isPlaying = true;
            // Puts the tween back into the update list even after it was killed, whereas DOTween
            // does not restart a killed tween.
            DOTween.Play(this);
        }

        public void Pause()
        {
            isPlaying = false;
        }

        /// <summary>
        /// False once the tween is done and killed.
        /// </summary>
        internal bool Step(float deltaTime)
        {
            if (!isPlaying)
                return true;
            elapsed += deltaTime;
            while (elapsed >= duration)
            {
                Goto(duration);
                loopsDone++;
                if (loops != -1 && loopsDone >= loops)
                {
                    isPlaying = false;
                    if (onComplete != null)
                        onComplete();
                    return !autoKill;
                }
                if (duration <= 0)
                    return true;
                elapsed -= duration;
                Rewind();
            }
            Goto(elapsed);
            return true;
        }
    }

    /// <summary>
    /// Reads its start value when it first plays, then moves from it to the end value.
    /// </summary>
    public sealed class Tweener : Tween
    {
        private readonly Func<Action<float>> begin;
        private Action<float> apply;

        internal Tweener(float duration, Func<Action<float>> begin)
        {
            this.duration = duration;
            this.begin = begin;
        }

        internal override void Goto(float time)
        {
            if (apply == null)
                apply = begin();
            apply(duration > 0 ? time / duration : 1);
        }

        /// <summary>
        /// Leaves the target where it is, unlike DOTween, whose Rewind sends the target back to its
        /// start value; here the next Goto moves it from the start value read on the first update.
        /// </summary>
        internal override void Rewind()
        {
        }
    }

    public sealed class Sequence : Tween
    {
        private class Item
        {
            public float at;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastAt;

        public Sequence Append(Tween tween)
        {
            lastAt = duration;
            return Insert(duration, tween);
        }

        /// <summary>
        /// Plays beside the tween appended last.
        /// </summary>
        public Sequence Join(Tween tween)
        {
            return Insert(lastAt, tween);
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { at = duration, callback = callback });
            return this;
        }

        private Sequence Insert(float at, Tween tween)
        {
            DOTween.Remove(tween);
            items.Add(new Item { at = at, tween = tween });
            duration = Math.Max(duration, at + tween.duration);
            return this;
        }

        internal override void Goto(float time)
        {
            foreach (var item in items)
            {
                if (item.done || time < item.at)
                    continue;
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                    continue;
                }
                item.tween.Goto(Math.Min(time - item.at, item.tween.duration));
                if (time - item.at >= item.tween.duration)
                {
                    item.done = true;
                    if (item.tween.onComplete != null)
                        item.tween.onComplete();
                }
            }
        }

        internal override void Rewind()
        {
            foreach (var item in items)
            {
                item.done = false;
                if (item.tween != null)
                    item.tween.Rewind();
            }
        }
    }

    public static class DOTween
    {
        private static readonly List<Tween> playing = new List<Tween>();

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        internal static void Play(Tween tween)
        {
            if (!playing.Contains(tween))
                playing.Add(tween);
        }

        internal static void Remove(Tween tween)
        {
            playing.Remove(tween);
        }

        /// <summary>
        /// A tween made during this update first plays at the next.
        /// </summary>
        public static void ManualUpdate(float deltaTime)
        {
            // Steps every playing tween with one delta. DOTween's ManualUpdate instead takes a
            // scaled and an unscaled delta and steps only the tweens set to manual updates.
            foreach (var tween in playing.ToArray())
            {
                if (!tween.Step(deltaTime))
                    playing.Remove(tween);
            }
        }

        public static void KillAll()
        {
            playing.Clear();
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T OnComplete<T>(this T tween, TweenCallback action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        /// <summary>
        /// -1 loops for ever.
        /// </summary>
        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops;
            return tween;
        }

        public static T SetAutoKill<T>(this T tween, bool autoKillOnCompletion) where T : Tween
        {
            tween.autoKill = autoKillOnCompletion;
            return tween;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var from = target.localPosition;
                return t => target.localPosition = Vector3.Lerp(from, endValue, t);
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var from = target.localPosition;
                return t => target.localPosition = new Vector3(from.x, Mathf.Lerp(from.y, endValue, t), from.z);
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var from = target.localScale;
                return t => target.localScale = Vector3.Lerp(from, new Vector3(endValue, endValue, endValue), t);
            });
        }

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var from = target.color.a;
                return t => target.color.a = Mathf.Lerp(from, endValue, t);
            });
        }

        public static Tweener DOFade(this Image target, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var from = target.color.a;
                return t => target.color.a = Mathf.Lerp(from, endValue, t);
            });
        }

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return new Tweener(duration, () =>
            {
                var from = target.alpha;
                return t => target.alpha = Mathf.Lerp(from, endValue, t);
            });
        }
    }
}
