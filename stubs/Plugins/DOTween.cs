// Stand-in for DOTween (DG.Tweening), an engine add-on: tweens of a Transform run on the host's frame clock,
// linearly, calling OnUpdate each frame and OnComplete when they finish.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
	public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

	public delegate void TweenCallback();

	public class Tween
	{
		internal Component target;
		internal Func<Vector3> getter;
		internal Action<Vector3> setter;
		internal Vector3 start, end, endValue;
		internal float duration, elapsed, delay, waited;
		internal int loops = 1, loopsDone;
		internal bool begun, relative, speedBased, paused;
		internal TweenCallback onUpdate, onComplete;

		/// <summary>
		/// The value moves linearly from start to end; DOTween itself eases along a curve, OutQuad
		/// unless another ease is set.
		/// </summary>
		internal bool Tick(float dt)
		{
			if (paused) return false;
			if (waited < delay)
			{
				waited += dt;
				return false;
			}
			if (!begun)
			{
				begun = true;
				start = getter();
				end = relative ? start + endValue : endValue;
				if (speedBased)
				{
					Vector3 d = end - start;
					duration = (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z) / Math.Max(duration, 1e-5f);
				}
			}
			elapsed += dt;
			float t = duration <= 0 ? 1 : Math.Min(elapsed / duration, 1);
			setter(new Vector3(start.x + (end.x - start.x) * t, start.y + (end.y - start.y) * t, start.z + (end.z - start.z) * t));
			if (onUpdate != null) onUpdate();
			if (t < 1) return false;
			loopsDone++;
			if (loops < 0 || loopsDone < loops)
			{
				elapsed = 0;
				setter(start);
				return false;
			}
			return true;
		}
	}

	public class Tweener : Tween { }

	public static class ShortcutExtensions
	{
		internal static readonly List<Tween> tweens = new List<Tween>();

		internal static void Tick(float dt)
		{
			foreach (Tween t in tweens.ToList())
			{
				if (!tweens.Contains(t)) continue;
				if (t.target == null)
				{
					tweens.Remove(t);
					continue;
				}
				bool done = false;
				Host.Guard("tween", () => done = t.Tick(dt));
				if (done && tweens.Remove(t) && t.onComplete != null) Host.Guard("tween OnComplete", () => t.onComplete());
			}
		}

		static Tweener Add(Transform target, Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			Tweener t = new Tweener { target = target, getter = getter, setter = setter, endValue = endValue, duration = duration };
			tweens.Add(t);
			return t;
		}

		/// <summary>
		/// snapping is ignored here; in DOTween it rounds the moved value to whole numbers.
		/// </summary>
		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Add(target, () => new Vector3(target.localPosition.x, 0, 0), v => target.localPosition = new Vector3(v.x, target.localPosition.y, target.localPosition.z), new Vector3(endValue, 0, 0), duration);
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Add(target, () => new Vector3(target.localPosition.y, 0, 0), v => target.localPosition = new Vector3(target.localPosition.x, v.x, target.localPosition.z), new Vector3(endValue, 0, 0), duration);
		}

		public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
		{
			return Add(target, () => new Vector3(target.position.y, 0, 0), v => target.position = new Vector3(target.position.x, v.x, target.position.z), new Vector3(endValue, 0, 0), duration);
		}

		public static Tweener DOScaleZ(this Transform target, float endValue, float duration)
		{
			return Add(target, () => new Vector3(target.localScale.z, 0, 0), v => target.localScale = new Vector3(target.localScale.x, target.localScale.y, v.x), new Vector3(endValue, 0, 0), duration);
		}

		/// <summary>
		/// Euler angles are interpolated one component at a time, so RotateMode.Fast does not take
		/// DOTween's shortest path: a turn from 350 to 10 goes back 340 degrees instead of forward
		/// 20.
		/// </summary>
		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
		{
			Tweener t = Add(target, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, duration);
			t.relative = mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd;
			return t;
		}

		// Kills the target's tweens; with complete, they jump to their end and call OnComplete first.
		public static int DOKill(this Component target, bool complete = false)
		{
			List<Tween> mine = tweens.Where(t => ReferenceEquals(t.target, target)).ToList();
			foreach (Tween t in mine)
			{
				tweens.Remove(t);
				if (!complete) continue;
				if (!t.begun) t.Tick(0);
				t.setter(t.end);
				if (t.onComplete != null) t.onComplete();
			}
			return mine.Count;
		}

		public static int DOPause(this Component target)
		{
			return Mine(target, t => t.paused = true);
		}

		public static int DORestart(this Component target, bool includeDelay = true)
		{
			return Mine(target, t =>
			{
				if (t.begun) t.setter(t.start);
				t.paused = t.begun = false;
				t.elapsed = t.loopsDone = 0;
				if (includeDelay) t.waited = 0;
			});
		}

		static int Mine(Component target, Action<Tween> action)
		{
			List<Tween> mine = tweens.Where(t => ReferenceEquals(t.target, target)).ToList();
			mine.ForEach(action);
			return mine.Count;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
		public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { t.onUpdate = action; return t; }
		public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
		public static T SetLoops<T>(this T t, int loops) where T : Tween { t.loops = loops; return t; }
		public static T SetRelative<T>(this T t) where T : Tween { t.relative = true; return t; }
		public static T SetSpeedBased<T>(this T t, bool isSpeedBased) where T : Tween { t.speedBased = isSpeedBased; return t; }
	}
}
