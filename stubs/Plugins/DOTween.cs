// Stand-in for DOTween (DG.Tweening): the tweens the scripts start, run for real by a hidden behaviour each frame.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public abstract class Tween
	{
		internal readonly object target;
		internal float delay, time;
		internal TweenCallback onComplete;
		internal bool done;

		protected Tween(object target) { this.target = target; TweenRunner.Add(this); }

		/// <summary>Advances by dt seconds past the delay; true once at the end.</summary>
		protected abstract bool Run(float dt);

		/// <summary>One frame; true when the tween is over (finished, killed, or its target destroyed).</summary>
		internal bool Step(float dt)
		{
			if (done || target is UnityEngine.Object o && o == null) return true;
			time += dt;
			if (time < delay || !Run(Math.Min(dt, time - delay))) return false;
			Finish();
			return true;
		}

		internal void Kill(bool complete)
		{
			if (done) return;
			done = true;
			if (complete) { Run(float.PositiveInfinity); Finish(); }
		}

		void Finish() { done = true; if (onComplete != null) onComplete(); }
	}

	/// <summary>Moves one value from where it is when the tween starts (after its delay) to the end value, OutQuad eased.</summary>
	public class Tweener : Tween
	{
		readonly float duration;
		readonly Func<Action<float>> begin;
		Action<float> set;
		float pos;

		internal Tweener(object target, float duration, Func<Action<float>> begin) : base(target)
		{
			this.duration = duration;
			this.begin = begin;
		}

		protected override bool Run(float dt)
		{
			if (set == null) set = begin();
			pos += dt;
			float k = duration > 0 ? Math.Min(pos / duration, 1f) : 1f;
			set(k * (2 - k));
			return k >= 1;
		}
	}

	/// <summary>Runs its tweens and callbacks one after another.</summary>
	public class Sequence : Tween
	{
		internal readonly List<object> steps = new List<object>();
		int at;

		internal Sequence() : base(null) { }

		protected override bool Run(float dt)
		{
			for (; at < steps.Count; at++)
			{
				var cb = steps[at] as TweenCallback;
				if (cb != null) cb();
				else if (!((Tween)steps[at]).Step(dt)) return false;
			}
			return true;
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence() { return new DG.Tweening.Sequence(); }
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
		{
			return new Tweener(t, duration, () => { Vector3 a = t.position; return k => t.position = Vector3.Lerp(a, endValue, k); });
		}

		/// <summary>Shakes the local rotation up to strength degrees per axis, vibrato swings, fading out back to the start
		/// (randomness is not modelled: the swings are regular).</summary>
		public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato, float randomness)
		{
			return new Tweener(t, duration, () =>
			{
				Quaternion a = t.localRotation;
				return k => t.localRotation = a * Quaternion.Euler(strength * (Mathf.Sin(k * vibrato * Mathf.PI) * (1 - k)));
			});
		}

		public static Tweener DOFloat(this Material m, float endValue, string property, float duration)
		{
			return new Tweener(m, duration, () => { float a = m.GetFloat(property); return k => m.SetFloat(property, a + (endValue - a) * k); });
		}

		public static Tweener DOValue(this Slider s, float endValue, float duration)
		{
			return new Tweener(s, duration, () => { float a = s.value; return k => s.value = a + (endValue - a) * k; });
		}

		/// <summary>Kills the tweens of this target, first jumping each to its end (with OnComplete) when complete.</summary>
		public static int DOKill(this Component target, bool complete)
		{
			int n = 0;
			foreach (Tween t in TweenRunner.All.ToArray())
				if (ReferenceEquals(t.target, target) && !t.done) { t.Kill(complete); n++; }
			return n;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

		public static Sequence Append(this Sequence s, Tween t)
		{
			TweenRunner.All.Remove(t);
			s.steps.Add(t);
			return s;
		}

		public static Sequence AppendCallback(this Sequence s, TweenCallback callback) { s.steps.Add(callback); return s; }
	}

	/// <summary>The hidden behaviour that advances the tweens; made again after an engine reset destroyed it.</summary>
	class TweenRunner : MonoBehaviour
	{
		static TweenRunner runner;
		readonly List<Tween> tweens = new List<Tween>();

		internal static List<Tween> All { get { return runner == null ? new List<Tween>() : runner.tweens; } }

		internal static void Add(Tween t)
		{
			if (runner == null)
			{
				var go = new GameObject("[DOTween]");
				DontDestroyOnLoad(go);
				runner = go.AddComponent<TweenRunner>();
			}
			runner.tweens.Add(t);
		}

		void Update()
		{
			foreach (Tween t in tweens.ToArray())
			{
				bool over = true;
				try { over = t.Step(Time.deltaTime); }
				catch (Exception e) { Debug.LogError(e.ToString()); }
				if (over) tweens.Remove(t);
			}
		}
	}
}
