// Stand-in for the audio toolkit's AudioController: no sound device here, so it prints a line for
// each change of music, keeps the music playing and counts the sounds played, for the host's screen.
using System;
using System.Collections.Generic;

public static class AudioController {
	/// <summary>The music playing, or null when stopped.</summary>
	public static string music;
	/// <summary>How many times each sound was played.</summary>
	public static Dictionary<string, int> sounds = new Dictionary<string, int>();

	public static void Play(string name) {
		int n;
		sounds.TryGetValue(name, out n);
		sounds[name] = n + 1;
	}

	/// <summary>Asking again for the music already playing is not a change: it prints nothing.</summary>
	public static void PlayMusic(string name) {
		if (music == name)
			return;
		music = name;
		Console.WriteLine("music: " + name);
	}

	public static void StopMusic() {
		if (music == null)
			return;
		music = null;
		Console.WriteLine("music stopped");
	}
}
