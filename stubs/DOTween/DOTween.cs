// Stand-in for DOTween (DG.Tweening): a small working replacement of the Transform shortcuts the game uses.
// Tweens move linearly on the frame loop (Time.deltaTime), driven by a hidden runner object.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {
	public enum LoopType { Yoyo = 1 }

	public sealed class Tweener {
		internal Transform target;
		internal float duration, elapsed;
		internal int loops = 1;
		internal LoopType loopType;
		internal bool dead;
		// Sets the value at a fraction (0 = start, 1 = end) of the way.
		internal Action<float> apply;

		// Advances by dt; false once the tween has ended.
		internal bool Step(float dt) {
			if (dead || target == null) return false;
			elapsed += dt;
			if (duration <= 0f || (loops >= 0 && elapsed >= duration * Math.Max(loops, 1))) {
				apply(loopType == LoopType.Yoyo && loops > 1 && loops % 2 == 0 ? 0f : 1f);
				return false;
			}
			int lap = (int)(elapsed / duration);
			float f = (elapsed - lap * duration) / duration;
			apply(loopType == LoopType.Yoyo && lap % 2 == 1 ? 1f - f : f);
			return true;
		}
	}

	// Updates every live tween once a frame; kept across scene loads, made again if destroyed.
	sealed class DOTweenRunner : MonoBehaviour {
		static DOTweenRunner runner;
		static readonly List<Tweener> tweens = new List<Tweener>();

		internal static Tweener Add(Transform target, float duration, Action<float> apply) {
			if (runner == null) {
				GameObject go = new GameObject("[DOTween]");
				UnityEngine.Object.DontDestroyOnLoad(go);
				runner = go.AddComponent<DOTweenRunner>();
			}
			Tweener t = new Tweener { target = target, duration = duration, apply = apply };
			tweens.Add(t);
			return t;
		}

		internal static int Kill(Component target) {
			int n = 0;
			foreach (Tweener t in tweens) {
				if (t.dead || !ReferenceEquals(t.target, target)) continue;
				t.dead = true;
				n++;
			}
			tweens.RemoveAll(t => t.dead);
			return n;
		}

		void Update() {
			float dt = Time.deltaTime;
			foreach (Tweener t in tweens.ToArray()) {
				if (!t.Step(dt)) t.dead = true;
			}
			tweens.RemoveAll(t => t.dead);
		}
	}

	public static class ShortcutExtensions {
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			Vector3 from = target.position;
			return DOTweenRunner.Add(target, duration, f => target.position = Lerp(from, endValue, f));
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			Vector3 from = target.localPosition;
			return DOTweenRunner.Add(target, duration, f => target.localPosition = Lerp(from, endValue, f));
		}

		public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) {
			float from = target.localPosition.x;
			return DOTweenRunner.Add(target, duration, f => {
				Vector3 p = target.localPosition;
				p.x = from + (endValue - from) * f;
				target.localPosition = p;
			});
		}

		public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false) {
			float from = target.localPosition.y;
			return DOTweenRunner.Add(target, duration, f => {
				Vector3 p = target.localPosition;
				p.y = from + (endValue - from) * f;
				target.localPosition = p;
			});
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			Vector3 from = target.localScale;
			return DOTweenRunner.Add(target, duration, f => target.localScale = Lerp(from, endValue, f));
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) {
			Vector3 from = target.localEulerAngles;
			// Each angle turns the short way round (DOTween's Fast mode).
			Vector3 to = new Vector3(from.x + Delta(from.x, endValue.x), from.y + Delta(from.y, endValue.y), from.z + Delta(from.z, endValue.z));
			return DOTweenRunner.Add(target, duration, f => target.localEulerAngles = Lerp(from, to, f));
		}

		public static int DOKill(this Component target) {
			return DOTweenRunner.Kill(target);
		}

		static Vector3 Lerp(Vector3 a, Vector3 b, float f) {
			return new Vector3(a.x + (b.x - a.x) * f, a.y + (b.y - a.y) * f, a.z + (b.z - a.z) * f);
		}

		static float Delta(float from, float to) {
			float d = (to - from) % 360f;
			if (d > 180f) d -= 360f;
			if (d < -180f) d += 360f;
			return d;
		}
	}

	public static class TweenSettingsExtensions {
		// loops: how many times it runs (-1 = forever); Yoyo goes back on every other run.
		public static Tweener SetLoops(this Tweener t, int loops, LoopType loopType) {
			t.loops = loops == 0 ? 1 : loops;
			t.loopType = loopType;
			return t;
		}
	}
}
