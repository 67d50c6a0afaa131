// Stand-in for DOTween (DG.Tweening), which runs only inside the engine: a tween moves a
// transform's value in a straight line from where it is to the end value over the duration,
// on the frame loop, then calls its OnComplete unless DOKill stopped it first.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// FastBeyond360 turns through the whole angle between the start and the end values.
    /// </summary>
    public enum RotateMode
    {
        FastBeyond360,
    }

    public class Tween
    {
        internal static readonly List<Tween> playing = new List<Tween>();
        internal readonly Transform target;
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;
        private TweenCallback onComplete;

        internal Tween(Transform target, float duration, Action<float> apply)
        {
            this.target = target;
            this.duration = duration;
            this.apply = apply;
            playing.Add(this);
            PlayerLoop.Add(Update);
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        private bool Update()
        {
            if (!playing.Contains(this))
            {
                return false;
            }
            elapsed += Time.deltaTime;
            float progress = Math.Min(elapsed / duration, 1);
            apply(progress);
            if (progress < 1)
            {
                return true;
            }
            playing.Remove(this);
            onComplete?.Invoke();
            return false;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 start = target.localEulerAngles;
            return new Tween(target, duration, progress => target.localEulerAngles = new Vector3(
                Lerp(start.x, endValue.x, progress), Lerp(start.y, endValue.y, progress), Lerp(start.z, endValue.z, progress)));
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.y;
            return new Tween(target, duration, progress => target.localPosition.y = Lerp(start, endValue, progress));
        }

        /// <summary>
        /// Stops the target's tweens where they are, without their OnComplete.
        /// </summary>
        public static void DOKill(this Component target)
        {
            Tween.playing.RemoveAll(tween => tween.target == target);
        }

        private static float Lerp(float start, float end, float progress)
        {
            return progress < 1 ? start + (end - start) * progress : end;
        }
    }
}
