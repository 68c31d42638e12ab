// Stand-in for the DOTween animation library: linear tweens and sequences (Append, Join, Insert,
// callbacks, intervals), loops with yoyo, From, SetRelative, Play, Duration and auto-play off.
// Playing tweens advance on UnityEngine.Engine.OnFrame; a tween starts moving the frame after it
// was created or played. Tweens put in a sequence are played by that sequence only.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	/// <summary>
	/// Keeps every tween in one static list that each Engine frame walks, advancing playing tweens
	/// by the frame's delta and dropping finished ones and ones a sequence has taken over, while a
	/// sequence moves its own children through Goto. AutoPlay here has only None and All,
	/// LogBehaviour only ErrorsOnly, and LoopType no Incremental, unlike DOTween, which also offers
	/// AutoPlaySequences, AutoPlayTweeners, Default, Verbose and Incremental.
	/// </summary>
	public enum AutoPlay { None, All }
	public enum LogBehaviour { ErrorsOnly }
	public enum LoopType { Restart, Yoyo }

	public static class DOTween
	{
		public static AutoPlay defaultAutoPlay = AutoPlay.All;
		static readonly List<Tween> tweens = new List<Tween>();

		static DOTween() { Engine.OnFrame += Update; }

		/// <summary>
		/// This stub's Init has an empty body and ignores all three arguments, whereas DOTween's
		/// Init sets up its engine together with recycling, safe mode and log behaviour.
		/// </summary>
		public static void Init(bool recycleAllByDefault = false, bool useSafeMode = true, LogBehaviour logBehaviour = LogBehaviour.ErrorsOnly) { }

		public static Sequence Sequence() { return new Sequence(); }

		public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			return new Tweener(getter, setter, endValue, duration);
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration)
		{
			return new Tweener(() => new Vector3(getter(), 0, 0), v => setter(v.x), new Vector3(endValue, 0, 0), duration);
		}

		internal static void Add(Tween t) { tweens.Add(t); }

		static void Update(float deltaTime)
		{
			foreach (Tween t in tweens.ToArray())
			{
				if (t.owner != null || t.complete) tweens.Remove(t);
				else if (t.playing && t.playFrame < Time.frameCount) t.Advance(deltaTime);
			}
		}
	}

	public abstract class Tween
	{
		internal float duration, elapsed, lastLocal = -1;
		internal int loops = 1, lastLoop, playFrame;
		internal LoopType loopType;
		internal bool isRelative, started, playing, complete;
		internal Sequence owner;

		internal Tween()
		{
			playing = DOTween.defaultAutoPlay != AutoPlay.None;
			playFrame = Time.frameCount;
			DOTween.Add(this);
		}

		// Length including loops; infinite when looping forever.
		public float Duration() { return loops < 0 ? float.PositiveInfinity : duration * loops; }

		internal void Advance(float dt)
		{
			elapsed += dt;
			Goto(elapsed);
			if (elapsed >= Duration()) complete = true;
		}

		// Puts the tween at time e from its start, loops included.
		internal void Goto(float e)
		{
			if (!started) { started = true; Startup(); }
			int k = 0;
			float local = 0;
			if (duration > 0)
			{
				if (e >= Duration()) { k = loops - 1; local = duration; }
				else { k = (int)Math.Floor(e / duration); local = e - k * duration; }
			}
			while (lastLoop < k)
			{
				Render(loopType == LoopType.Yoyo && lastLoop % 2 == 1 ? 0 : duration);
				lastLoop++;
				if (loopType == LoopType.Restart) Rewind();
			}
			lastLoop = k;
			if (loopType == LoopType.Yoyo && k % 2 == 1) local = duration - local;
			Render(local);
		}

		internal virtual void Startup() { }
		internal virtual void Rewind() { }
		internal abstract void Render(float local);
	}

	public class Tweener : Tween
	{
		readonly Func<Vector3> getter;
		readonly Action<Vector3> setter;
		readonly Vector3 given;
		Vector3 start, end;
		internal bool isFrom, shortestAngles;

		internal Tweener(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration)
		{
			this.getter = getter;
			this.setter = setter;
			given = endValue;
			this.duration = duration;
		}

		// Reads the start value; a From tween swaps the ends and jumps to the given value.
		internal override void Startup()
		{
			start = getter();
			end = isRelative ? start + given : given;
			if (isFrom) { Vector3 s = start; start = end; end = s; }
			if (shortestAngles) end = start + new Vector3(Wrap(end.x - start.x), Wrap(end.y - start.y), Wrap(end.z - start.z));
			if (isFrom) setter(start);
		}

		static float Wrap(float a)
		{
			a %= 360;
			return a > 180 ? a - 360 : a < -180 ? a + 360 : a;
		}

		internal override void Render(float local)
		{
			// The value is always a straight Lerp in this stub, whereas DOTween eases tweens with
			// OutQuad by default unless SetEase picks another ease.
			setter(Vector3.Lerp(start, end, duration > 0 ? local / duration : 1));
		}
	}

	public class Sequence : Tween
	{
		class Item { public float start; public Tween tween; public Action callback; }
		readonly List<Item> items = new List<Item>();
		float lastStart;

		internal Sequence() { }

		void Add(float at, Tween tween, Action callback)
		{
			lastStart = at;
			if (tween == null && callback == null) return;
			Item item = new Item { start = at, tween = tween, callback = callback };
			int i = items.Count;
			while (i > 0 && items[i - 1].start > at) i--;
			items.Insert(i, item);
			if (tween != null)
			{
				tween.owner = this;
				duration = Math.Max(duration, at + tween.Duration());
			}
		}

		public Sequence Append(Tween t) { Add(duration, t, null); return this; }
		public Sequence Join(Tween t) { Add(lastStart, t, null); return this; }
		public Sequence Insert(float atPosition, Tween t) { Add(atPosition, t, null); return this; }
		public Sequence AppendCallback(Action callback) { Add(duration, null, callback); return this; }
		public Sequence InsertCallback(float atPosition, Action callback) { Add(atPosition, null, callback); return this; }
		public Sequence AppendInterval(float interval) { lastStart = duration; duration += interval; return this; }

		// Moves the playhead from where it was to local: forward in time order, firing the
		// callbacks passed; backward in reverse order, without callbacks.
		internal override void Render(float local)
		{
			float p = lastLocal;
			if (local >= p)
			{
				foreach (Item it in items.ToArray())
				{
					if (it.callback != null) { if (it.start > p && it.start <= local) it.callback(); }
					else if (it.start <= local && it.start + it.tween.Duration() > p) it.tween.Goto(Mathf.Clamp(local - it.start, 0, it.tween.Duration()));
				}
			}
			else
			{
				for (int i = items.Count - 1; i >= 0; i--)
				{
					Item it = items[i];
					if (it.tween != null && it.start < p && it.start + it.tween.Duration() >= local)
						it.tween.Goto(Mathf.Clamp(local - it.start, 0, it.tween.Duration()));
				}
			}
			lastLocal = local;
		}

		internal override void Rewind()
		{
			Render(0);
			lastLocal = -1;
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetRelative<T>(this T t) where T : Tween { t.isRelative = true; return t; }
		public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween
		{
			t.loops = loops;
			t.loopType = loopType;
			return t;
		}
		public static T Play<T>(this T t) where T : Tween
		{
			if (!t.playing) { t.playing = true; t.playFrame = Time.frameCount; }
			return t;
		}
		public static Tweener From(this Tweener t)
		{
			t.isFrom = true;
			t.started = true;
			t.Startup();
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform t, Vector3 endValue, float duration)
		{
			return DOTween.To(() => t.position, v => t.position = v, endValue, duration);
		}
		public static Tweener DOMoveX(this Transform t, float endValue, float duration)
		{
			return DOTween.To(() => t.position.x, x => t.position = new Vector3(x, t.position.y, t.position.z), endValue, duration);
		}
		public static Tweener DOMoveY(this Transform t, float endValue, float duration)
		{
			return DOTween.To(() => t.position.y, y => t.position = new Vector3(t.position.x, y, t.position.z), endValue, duration);
		}
		public static Tweener DOLocalMoveX(this Transform t, float endValue, float duration)
		{
			return DOTween.To(() => t.localPosition.x, x => t.localPosition.x = x, endValue, duration);
		}
		// Turns each angle the short way round, as DOTween's default rotate mode does.
		public static Tweener DORotate(this Transform t, Vector3 endValue, float duration)
		{
			Tweener tw = DOTween.To(() => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);
			tw.shortestAngles = true;
			return tw;
		}
		public static Tweener DOScaleX(this Transform t, float endValue, float duration)
		{
			return DOTween.To(() => t.localScale.x, x => t.localScale.x = x, endValue, duration);
		}
		public static Tweener DOScaleY(this Transform t, float endValue, float duration)
		{
			return DOTween.To(() => t.localScale.y, y => t.localScale.y = y, endValue, duration);
		}
	}
}
