// Stand-in for DOTween: tweens, sequences, eases and loops, driven by the engine's frame clock (Engine.OnFrame).
using System;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening.Core;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();

    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening.Plugins.Options
{
    // Here so that the namespace exists for `using` lines.
    public struct FloatOptions
    {
    }
}

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only these six eases exist here, and their numbers differ from DOTween's Ease, which begins
    /// with Unset, so an ease stored as an int picks another curve here (1 is OutQuad here but
    /// Linear in DOTween).
    /// </summary>
    public enum Ease
    {
        Linear,
        OutQuad,
        InBack,
        OutBack,
        InElastic,
        OutElastic
    }

    public enum LoopType
    {
        Restart,
        Yoyo,
        Incremental
    }

    public abstract class Tween
    {
        internal object _target;
        internal float _delay, _duration, _delayElapsed, _elapsed;
        internal int _loops = 1;
        internal LoopType _loopType;
        internal Ease _ease = Ease.OutQuad;
        internal float _overshoot = 1.70158f, _period;
        internal TweenCallback _onComplete, _onKill;
        internal bool _active = true, _started, _complete;
        internal Sequence _parent;

        internal Tween()
        {
            TweenManager.Add(this);
        }

        // A nested tween with infinite loops plays once.
        private int LoopCount
        {
            get { return _loops < 0 && _parent != null ? 1 : _loops; }
        }

        internal float FullDuration
        {
            get { return LoopCount < 0 ? float.PositiveInfinity : _duration * LoopCount; }
        }

        // Its length inside a parent sequence.
        internal float Span
        {
            get { return _delay + FullDuration; }
        }

        internal void Advance(float dt)
        {
            if (_delayElapsed < _delay)
            {
                _delayElapsed += dt;
                if (_delayElapsed < _delay) return;
                dt = _delayElapsed - _delay;
            }
            Goto(_elapsed + dt);
        }

        // Moves to time e after the delay, applies it, and completes at the end.
        internal void Goto(float e)
        {
            if (_target is UnityEngine.Object o && !o)
            {
                Root.DoKill();
                return;
            }
            bool done = _duration <= 0f || e >= FullDuration;
            int loop;
            float pos;
            if (done)
            {
                e = Math.Min(e, FullDuration);
                loop = Math.Max(LoopCount, 1) - 1;
                pos = _duration;
            }
            else
            {
                loop = (int)(e / _duration);
                pos = e - loop * _duration;
            }
            _elapsed = e;
            Apply(loop, pos);
            if (!_active) return;
            if (!done)
            {
                _complete = false;
                return;
            }
            if (_complete) return;
            _complete = true;
            if (_onComplete != null) _onComplete();
            if (_parent == null) DoKill();
        }

        // Places a nested tween at time local of its parent's slot.
        internal void GotoLocal(float local)
        {
            float e = local - _delay;
            if (e < 0f)
            {
                if (!_started) return;
                e = 0f;
            }
            Goto(e);
        }

        internal abstract void Apply(int loop, float pos);

        // Eased progress of a loop; an odd Yoyo loop plays backwards.
        internal float EasedT(int loop, float pos)
        {
            float t = _duration > 0f ? pos / _duration : 1f;
            if (_loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            return Eases.Evaluate(_ease, t, _overshoot, _period);
        }

        internal Tween Root
        {
            get { return _parent != null ? _parent.Root : this; }
        }

        internal virtual void DoKill()
        {
            if (!_active) return;
            _active = false;
            if (_onKill != null) _onKill();
        }
    }

    public class Tweener : Tween
    {
        private Action _startup;
        private Action<float> _set;

        internal Tweener()
        {
        }

        internal static Tweener Create<T>(object target, Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            var tw = new Tweener();
            T start = default(T);
            tw._target = target;
            tw._duration = duration;
            tw._startup = () => start = getter();
            tw._set = p => setter(lerp(start, end, p));
            return tw;
        }

        // The start value is read when the tween first plays (after its delay).
        internal override void Apply(int loop, float pos)
        {
            if (!_started)
            {
                _started = true;
                _startup();
            }
            float p = EasedT(loop, pos);
            _set(_loopType == LoopType.Incremental ? p + loop : p);
        }
    }

    public sealed class Sequence : Tween
    {
        private readonly List<Tween> _children = new List<Tween>();
        private readonly List<float> _starts = new List<float>();
        private int _rLoop;
        private float _rPos;

        internal Sequence()
        {
            _ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            if (t == null || !t._active || t._parent != null || t == this) return this;
            t._parent = this;
            _starts.Add(_duration);
            _children.Add(t);
            _duration += t.Span;
            return this;
        }

        // Plays its children by its own time; at a Restart loop it rewinds them to their start values.
        internal override void Apply(int loop, float pos)
        {
            _started = true;
            float target = _duration > 0f ? EasedT(loop, pos) * _duration : 0f;
            bool yoyo = _loopType == LoopType.Yoyo;
            while (_rLoop < loop && _active)
            {
                float end = yoyo && _rLoop % 2 == 1 ? 0f : _duration;
                Render(_rPos, end);
                _rLoop++;
                _rPos = end;
                if (!yoyo)
                {
                    Render(end, 0f);
                    _rPos = 0f;
                }
            }
            Render(_rPos, target);
            _rPos = target;
        }

        private void Render(float from, float to)
        {
            if (to >= from)
            {
                for (int i = 0; i < _children.Count && _active; i++)
                {
                    if (_starts[i] <= to && _starts[i] + _children[i].Span >= from) _children[i].GotoLocal(to - _starts[i]);
                }
            }
            else
            {
                for (int i = _children.Count - 1; i >= 0 && _active; i--)
                {
                    var c = _children[i];
                    if (c._started && _starts[i] <= from && _starts[i] + c.Span >= to) c.GotoLocal(Math.Max(to - _starts[i], 0f));
                }
            }
        }

        internal override void DoKill()
        {
            if (!_active) return;
            foreach (var c in _children)
            {
                c._active = false;
            }
            base.DoKill();
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            return new Sequence();
        }

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            return Tweener.Create<float>(null, () => getter(), v => setter(v), endValue, duration, TweenManager.Lerp);
        }
    }

    internal static class TweenManager
    {
        private static readonly List<Tween> _tweens = new List<Tween>();

        /// <summary>
        /// Tweens advance once a frame through Engine.OnFrame, which Engine.Step raises after
        /// LateUpdate, while real DOTween updates default tweens from its own component's Update,
        /// so their order against the game's Update calls differs.
        /// </summary>
        static TweenManager()
        {
            Engine.OnFrame += Update;
        }

        internal static void Add(Tween t)
        {
            _tweens.Add(t);
        }

        // Advances every running top-level tween by dt; tweens made meanwhile start next frame.
        internal static void Update(float dt)
        {
            foreach (var t in _tweens.ToArray())
            {
                if (t._active && t._parent == null) t.Advance(dt);
            }
            _tweens.RemoveAll(t => !t._active || t._parent != null);
        }

        internal static int Kill(object target, bool complete)
        {
            int n = 0;
            foreach (var t in _tweens.ToArray())
            {
                if (t._active && t._parent == null && ReferenceEquals(t._target, target))
                {
                    t.Kill(complete);
                    n++;
                }
            }
            return n;
        }

        internal static float Lerp(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return a + (b - a) * p;
        }
    }

    internal static class Eases
    {
        private const float TwoPi = (float)(Math.PI * 2);

        internal static float Evaluate(Ease ease, float t, float s, float period)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return t;
                case Ease.InBack:
                    return t * t * ((s + 1f) * t - s);
                case Ease.OutBack:
                    t -= 1f;
                    return t * t * ((s + 1f) * t + s) + 1f;
                case Ease.InElastic:
                case Ease.OutElastic:
                    if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
                    if (period == 0f) period = 0.3f;
                    float a = s, s0;
                    if (a < 1f)
                    {
                        a = 1f;
                        s0 = period / 4f;
                    }
                    else
                    {
                        s0 = period / TwoPi * (float)Math.Asin(1f / a);
                    }
                    if (ease == Ease.OutElastic) return a * (float)Math.Pow(2, -10 * t) * (float)Math.Sin((t - s0) * TwoPi / period) + 1f;
                    t -= 1f;
                    return -(a * (float)Math.Pow(2, 10 * t) * (float)Math.Sin((t - s0) * TwoPi / period));
                default:
                    return -t * (t - 2f);
            }
        }
    }
}
