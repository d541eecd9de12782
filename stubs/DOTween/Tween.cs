// Stand-in for DOTween (DG.Tweening): the tween types the project uses. A small replacement
// written from the project's callers; tweens really run over game time, driven by DOTween.Step.
using System;

namespace DG.Tweening {

	public delegate void TweenCallback();

	public enum Ease {
		Linear,
		InCubic,
		OutCirc,
		OutExpo,
		OutQuint,
		OutBack,
		OutBounce,
	}

	/// <summary>
	/// A timeline of a given duration: an optional delay, then a position that moves forwards or
	/// backwards by frame time × timeScale while playing. Subclasses say what a position writes.
	/// </summary>
	public abstract class Tween {
		public float timeScale = 1f;

		internal float duration, delay, delayLeft, position;
		internal bool playing = true, backwards, complete, killed, started, autoKill = true;
		internal bool customEase, rewinding;
		internal Ease ease;
		internal TweenCallback onComplete, onKill, onRewind;

		internal Tween(float duration) {
			this.duration = duration > 0f ? duration : 0f;
			DOTween.Add(this);
		}

		// Reads the start value; called once, when the tween first starts or is moved.
		internal virtual void Capture() {}
		// Writes the value for an eased progress (0 at the start, 1 at the end).
		internal virtual void Apply(float t) {}

		public void Play() {
			if (!killed)
				playing = backwards ? (position > 0f || complete) : !complete;
		}

		public void Pause() {
			if (!killed)
				playing = false;
		}

		/// <summary>Stops the tween for good; OnKill fires the first time only.</summary>
		public void Kill() {
			if (killed)
				return;
			killed = true;
			playing = false;
			TweenCallback cb = onKill;
			if (cb != null)
				cb();
		}

		public bool IsPlaying() {
			return !killed && playing;
		}

		public bool IsComplete() {
			return !killed && complete;
		}

		internal void Advance(float dt) {
			if (killed || !playing)
				return;
			float t = dt * timeScale;
			if (delayLeft > 0f) {
				delayLeft -= t;
				if (delayLeft > 0f)
					return;
				t = -delayLeft;
				delayLeft = 0f;
			}
			Startup();
			if (backwards) {
				position -= t;
				complete = false;
				if (position > 0f) {
					Render();
					return;
				}
				position = 0f;
				playing = false;
				Render();
				TweenCallback cb = onRewind;
				if (cb != null)
					cb();
			} else {
				position += t;
				if (position < duration) {
					Render();
					return;
				}
				Finish();
			}
		}

		/// <summary>
		/// Goes to the end and fires OnComplete; then, unless the callback killed, moved or replayed
		/// the tween, an auto-killing tween is killed.
		/// </summary>
		internal void Finish() {
			Startup();
			delayLeft = 0f;
			position = duration;
			complete = true;
			playing = false;
			Render();
			TweenCallback cb = onComplete;
			if (cb != null)
				cb();
			if (autoKill && complete && !playing && !killed)
				Kill();
		}

		internal void Startup() {
			if (started)
				return;
			started = true;
			Capture();
		}

		internal void Render() {
			float p = duration > 0f ? position / duration : (complete ? 1f : 0f);
			Apply(customEase ? Evaluate(ease, p) : 1f - (1f - p) * (1f - p)); // default: out-quad
		}

		internal static float Evaluate(Ease ease, float t) {
			switch (ease) {
			case Ease.InCubic:
				return t * t * t;
			case Ease.OutCirc:
				return MathF.Sqrt(MathF.Max(0f, 1f - (t - 1f) * (t - 1f)));
			case Ease.OutExpo:
				return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
			case Ease.OutQuint:
				return 1f - MathF.Pow(1f - t, 5f);
			case Ease.OutBack: {
				const float s = 1.70158f;
				float u = t - 1f;
				return 1f + u * u * ((s + 1f) * u + s);
			}
			case Ease.OutBounce:
				if (t < 1f / 2.75f)
					return 7.5625f * t * t;
				if (t < 2f / 2.75f) {
					t -= 1.5f / 2.75f;
					return 7.5625f * t * t + .75f;
				}
				if (t < 2.5f / 2.75f) {
					t -= 2.25f / 2.75f;
					return 7.5625f * t * t + .9375f;
				}
				t -= 2.625f / 2.75f;
				return 7.5625f * t * t + .984375f;
			default:
				return t;
			}
		}
	}

	/// <summary>A tween of one value, with the settings and controls the project uses.</summary>
	public abstract class Tweener : Tween {
		internal Tweener(float duration) : base(duration) {}

		public Tweener SetEase(Ease ease) {
			this.ease = ease;
			customEase = true;
			return this;
		}

		public Tweener SetDelay(float delay) {
			this.delay = delay;
			if (!started)
				delayLeft = delay;
			return this;
		}

		public Tweener SetAutoKill(bool autoKillOnCompletion = true) {
			autoKill = autoKillOnCompletion;
			return this;
		}

		public Tweener OnComplete(TweenCallback action) {
			onComplete = action;
			return this;
		}

		public Tweener OnKill(TweenCallback action) {
			onKill = action;
			return this;
		}

		public Tweener OnRewind(TweenCallback action) {
			onRewind = action;
			return this;
		}

		public void PlayForward() {
			if (killed)
				return;
			backwards = false;
			Play();
		}

		public void PlayBackwards() {
			if (killed)
				return;
			backwards = true;
			Play();
		}

		/// <summary>Jumps to the end, firing OnComplete (and auto-kill) unless already there.</summary>
		public void Complete() {
			if (!killed && !complete)
				Finish();
		}

		/// <summary>Jumps to the start and pauses, firing OnRewind if it had left the start.</summary>
		public void Rewind(bool includeDelay = true) {
			if (killed || rewinding)
				return;
			bool moved = position > 0f || complete;
			playing = false;
			position = 0f;
			complete = false;
			if (includeDelay)
				delayLeft = delay;
			Startup();
			Render();
			TweenCallback cb = onRewind;
			if (cb == null || !moved)
				return;
			rewinding = true;
			try {
				cb();
			} finally {
				rewinding = false;
			}
		}

		/// <summary>Jumps to a time (delay excluded) and pauses there, without callbacks.</summary>
		public void Goto(float to) {
			if (killed)
				return;
			Startup();
			delayLeft = 0f;
			playing = false;
			position = to < 0f ? 0f : (to > duration ? duration : to);
			complete = position >= duration;
			Render();
		}

		public float Duration(bool includeLoops = true) {
			return duration;
		}

		public float Delay() {
			return delay;
		}
	}

	/// <summary>Only declared by the project (Shaker's fields); nothing builds one.</summary>
	public sealed class Sequence : Tween {
		Sequence() : base(0f) {}
	}
}
