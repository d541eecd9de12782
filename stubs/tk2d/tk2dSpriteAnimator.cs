// Stand-in for 2D Toolkit's sprite animator: plays clips of its Library by name, advancing the
// playing clip in Update by frame time x fps and calling the event and completion callbacks.
using System;
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour {
	public tk2dSpriteAnimation Library;
	/// <summary>Called once when a once-clip has shown its last frame for its full time.</summary>
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;
	/// <summary>Called on entering each event frame (again on each loop of a looped clip).</summary>
	public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip, int> AnimationEventTriggered;

	tk2dSpriteAnimationClip clip;
	bool playing;
	float time;		// frames elapsed in the current loop
	int frame = -1;	// last frame entered; -1 until the first Update after Play
	int plays;		// bumped by Play, so a callback that plays another clip ends the old one's stepping
	const float Slack = 1e-3f;	// frames; keeps summed frame times (e.g. 30 x 0.2) from ending a frame late

	/// <summary>
	/// Starts the named clip of the Library from frame 0 (entered, and its event fired, on the next
	/// Update, so callbacks set right after Play are in place). The clip already playing and not
	/// yet finished is left running: a replay restarts only a different clip or a finished one.
	/// An unknown name logs an error and changes nothing.
	/// </summary>
	public void Play(string name) {
		tk2dSpriteAnimationClip c = Library != null ? Library.GetClipByName(name) : null;
		if (c == null) {
			Debug.LogError("tk2dSpriteAnimator " + this.name + ": no clip \"" + name + "\" in " + (Library != null ? "library " + Library.name : "a missing library"));
			return;
		}
		if (c == clip && playing)
			return;
		clip = c;
		playing = true;
		time = 0;
		frame = -1;
		plays++;
	}

	void Update() {
		if (!playing)
			return;
		int count = Math.Max(clip.frameCount, 1);
		time += Time.deltaTime * clip.fps;
		int started = plays;
		while (frame + 1 <= time + Slack) {
			int next = frame + 1;
			if (next >= count) {
				if (!clip.looped)
					break;
				next = 0;
				time = Math.Max(time - count, 0);
			}
			frame = next;
			if (clip.IsEventFrame(frame) && AnimationEventTriggered != null) {
				AnimationEventTriggered(this, clip, frame);
				// A callback that played another clip or disabled the animator ends this step.
				if (plays != started || !playing || !enabled)
					return;
			}
		}
		if (!clip.looped && time + Slack >= count) {
			playing = false;
			time = count;
			if (AnimationCompleted != null)
				AnimationCompleted(this, clip);
		}
	}
}
