// Stand-in for 2D Toolkit's animation data: a clip is a name, a rate, a frame count, a wrap mode
// and the frames that trigger an event (no images); a library is a component holding clips by name.
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class tk2dSpriteAnimationClip {
	public enum WrapMode { Loop, Once }

	public string name;
	/// <summary>Frames per second.</summary>
	public float fps = 30f;
	public int frameCount = 1;
	public WrapMode wrapMode = WrapMode.Loop;
	/// <summary>Frame indices (0-based) whose entry calls the animator's AnimationEventTriggered.</summary>
	public int[] eventFrames = new int[0];

	/// <summary>E.g. new tk2dSpriteAnimationClip("attack", 12, 6, looped: false, eventFrames: 3).</summary>
	public tk2dSpriteAnimationClip(string name, float fps, int frameCount, bool looped = true, params int[] eventFrames) {
		this.name = name;
		this.fps = fps;
		this.frameCount = frameCount;
		wrapMode = looped ? WrapMode.Loop : WrapMode.Once;
		this.eventFrames = eventFrames ?? new int[0];
	}

	public bool looped {
		get { return wrapMode == WrapMode.Loop; }
	}

	public bool IsEventFrame(int frame) {
		return eventFrames != null && Array.IndexOf(eventFrames, frame) >= 0;
	}
}

/// <summary>A library of clips, a component as in 2D Toolkit so a prefab's reference survives Instantiate.</summary>
public class tk2dSpriteAnimation : MonoBehaviour {
	public List<tk2dSpriteAnimationClip> clips = new List<tk2dSpriteAnimationClip>();

	/// <summary>The first clip of that name, or null.</summary>
	public tk2dSpriteAnimationClip GetClipByName(string name) {
		if (clips == null)
			return null;
		for (int i = 0; i < clips.Count; i++) {
			if (clips[i] != null && clips[i].name == name)
				return clips[i];
		}
		return null;
	}
}
