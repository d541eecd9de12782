// Stand-in for DOTween (DG.Tweening): the static entry points (To, Punch, Shake) and the frame
// hook Step that the engine stand-in calls once per frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening {

	public static class DOTween {
		static readonly List<Tween> tweens = new List<Tween>();

		internal static void Add(Tween tween) {
			tweens.Add(tween);
		}

		/// <summary>
		/// Advances every live, playing tween by deltaTime × its timeScale. It walks a copy of the
		/// list, so tweens made by callbacks wait for the next frame and each tween moves at most
		/// once; killed ones are dropped afterwards. As DOTween's safe mode does, a tween that
		/// throws is killed instead of stopping the frame.
		/// </summary>
		public static void Step(float deltaTime) {
			Tween[] live = tweens.ToArray();
			for (int i = 0; i < live.Length; i++) {
				Tween t = live[i];
				if (t.killed || !t.playing)
					continue;
				try {
					t.Advance(deltaTime);
				} catch (Exception e) {
					Debug.LogError("DOTween: a tween threw and was killed. " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
					t.killed = true;
					t.playing = false;
				}
			}
			tweens.RemoveAll(t => t.killed);
		}

		public static Tweener To(Func<float> getter, Action<float> setter, float endValue, float duration) {
			return new ValueTweener<float>(getter, setter, (s, t) => s + (endValue - s) * t, duration);
		}

		public static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) {
			return new ValueTweener<Vector3>(getter, setter, (s, t) => s + (endValue - s) * t, duration);
		}

		public static Tweener To(Func<Color> getter, Action<Color> setter, Color endValue, float duration) {
			return new ValueTweener<Color>(getter, setter, (s, t) => s + (endValue - s) * t, duration);
		}

		/// <summary>
		/// Swings around the start along direction, vibrato half-swings in all, fading linearly to
		/// end exactly at the start. Swings against the direction are scaled by elasticity (0..1).
		/// </summary>
		public static Tweener Punch(Func<Vector3> getter, Action<Vector3> setter, Vector3 direction, float duration, int vibrato = 10, float elasticity = 1f) {
			float swings = vibrato > 0 ? vibrato : 1;
			float elastic = elasticity < 0f ? 0f : (elasticity > 1f ? 1f : elasticity);
			Func<Vector3, float, Vector3> at = (s, t) => {
				if (t <= 0f || t >= 1f)
					return s;
				float wave = MathF.Sin(MathF.PI * swings * t);
				if (wave < 0f)
					wave *= elastic;
				return s + direction * (wave * (1f - t));
			};
			return new ValueTweener<Vector3>(getter, setter, at, duration).SetEase(Ease.Linear);
		}

		/// <summary>
		/// Moves through random offsets up to strength on each axis (vibrato per second), fading to
		/// end at the start. ignoreZAxis keeps z.
		/// </summary>
		public static Tweener Shake(Func<Vector3> getter, Action<Vector3> setter, float duration, float strength, int vibrato = 10, float randomness = 90f, bool ignoreZAxis = true) {
			Vector3 strengths = new Vector3(strength, strength, ignoreZAxis ? 0f : strength);
			return Shake(getter, setter, duration, strengths, vibrato, randomness);
		}

		internal static Tweener Shake(Func<Vector3> getter, Action<Vector3> setter, float duration, Vector3 strength, int vibrato, float randomness) {
			ShakePath path = new ShakePath(strength, (int)(vibrato * duration), randomness);
			return new ValueTweener<Vector3>(getter, setter, (s, t) => s + path.At(t), duration).SetEase(Ease.Linear);
		}
	}

	/// <summary>Tweens one value from what its getter gives at the start.</summary>
	internal sealed class ValueTweener<T> : Tweener {
		readonly Func<T> getter;
		readonly Action<T> setter;
		readonly Func<T, float, T> valueAt;
		T start;

		internal ValueTweener(Func<T> getter, Action<T> setter, Func<T, float, T> valueAt, float duration) : base(duration) {
			this.getter = getter;
			this.setter = setter;
			this.valueAt = valueAt;
		}

		internal override void Capture() {
			start = getter();
		}

		internal override void Apply(float t) {
			setter(valueAt(start, t));
		}
	}

	/// <summary>
	/// The random points a shake passes through, made as it reaches them (a shake may last
	/// 100000 s). Each point turns about half a circle, ± randomness degrees, from the last one and
	/// shrinks as the shake goes on; the first and last are the start.
	/// </summary>
	internal sealed class ShakePath {
		readonly Vector3 strength;
		readonly int count;
		readonly float randomness;
		int segment = -1;
		float angle;
		Vector3 from, to;

		internal ShakePath(Vector3 strength, int count, float randomness) {
			this.strength = strength;
			this.count = count > 2 ? count : 2;
			this.randomness = randomness;
			angle = UnityEngine.Random.Range(0f, 360f);
		}

		internal Vector3 At(float t) {
			if (t <= 0f || t >= 1f)
				return Vector3.zero;
			float f = t * count;
			int k = (int)f;
			if (k != segment) {
				from = segment == k - 1 ? to : Point(k);
				to = Point(k + 1);
				segment = k;
			}
			return from + (to - from) * (f - k);
		}

		Vector3 Point(int k) {
			if (k <= 0 || k >= count)
				return Vector3.zero;
			angle += 180f + UnityEngine.Random.Range(-randomness, randomness);
			float rad = angle * MathF.PI / 180f;
			float fade = 1f - (float)k / count;
			float z = strength.z != 0f ? UnityEngine.Random.Range(-1f, 1f) : 0f;
			return new Vector3(MathF.Cos(rad) * strength.x, MathF.Sin(rad) * strength.y, z * strength.z) * fade;
		}
	}
}
