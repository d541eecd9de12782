// Stand-in for DOTween (DG.Tweening): the Transform shortcuts the project uses. Each reads the
// transform's value when the tween starts (after its delay).
using System;
using UnityEngine;

namespace DG.Tweening {

	public static class ShortcutExtensions {

		public static Tweener DOScale(this Transform target, float endValue, float duration) {
			return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) {
			return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);
		}

		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) {
			return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration);
		}

		public static Tweener DORotate(this Transform target, Vector3 endValue, float duration) {
			return Rotate(() => target.rotation.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);
		}

		public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) {
			return Rotate(() => target.localRotation.eulerAngles, v => target.localRotation = Quaternion.Euler(v), endValue, duration);
		}

		/// <summary>Shakes localPosition by up to strength on each axis, vibrato times a second.</summary>
		public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90f) {
			return DOTween.Shake(() => target.localPosition, v => target.localPosition = v, duration, strength, vibrato, randomness);
		}

		// Turns each Euler angle the short way round to its end, as DOTween's default rotate mode.
		static Tweener Rotate(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) {
			Func<Vector3, float, Vector3> at = (s, t) => new Vector3(s.x + Turn(s.x, endValue.x) * t, s.y + Turn(s.y, endValue.y) * t, s.z + Turn(s.z, endValue.z) * t);
			return new ValueTweener<Vector3>(getter, setter, at, duration);
		}

		static float Turn(float from, float to) {
			float d = (to - from) % 360f;
			if (d > 180f)
				d -= 360f;
			else if (d < -180f)
				d += 360f;
			return d;
		}
	}
}
