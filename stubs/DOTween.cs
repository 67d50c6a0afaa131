// Stand-in for DOTween (DG.Tweening), which runs only inside the engine: a tween moves a
// transform's value in a straight line from where it is to the end value over the duration,
// on the frame loop, then calls its OnComplete.
using System;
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
        private readonly float duration;
        private readonly Action<float> apply;
        private float elapsed;
        private TweenCallback onComplete;

        internal Tween(float duration, Action<float> apply)
        {
            this.duration = duration;
            this.apply = apply;
            PlayerLoop.Add(Update);
        }

        public Tween OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        private bool Update()
        {
            elapsed += Time.deltaTime;
            float progress = Math.Min(elapsed / duration, 1);
            apply(progress);
            if (progress < 1)
            {
                return true;
            }
            onComplete?.Invoke();
            return false;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode)
        {
            Vector3 start = target.localEulerAngles;
            return new Tween(duration, progress => target.localEulerAngles = new Vector3(
                Lerp(start.x, endValue.x, progress), Lerp(start.y, endValue.y, progress), Lerp(start.z, endValue.z, progress)));
        }

        public static Tween DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.localPosition.y;
            return new Tween(duration, progress => target.localPosition.y = Lerp(start, endValue, progress));
        }

        private static float Lerp(float start, float end, float progress)
        {
            return progress < 1 ? start + (end - start) * progress : end;
        }
    }
}
