// Stand-in for the Unity engine's services: Application, Resources, Time, Screen, Debug and
// Input. The host sets each frame's held keys, axes and mouse position through Input.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		public static bool isPlaying { get { return true; } }
		public static void Quit() { Engine.quitRequested = true; }
		/// <summary>The level loads at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.AskLevel(name); }
	}

	public static class Resources
	{
		/// <summary>The prefab the host registered under that path, or null.</summary>
		public static Object Load(string path) { return Engine.LoadPrefab(path); }
	}

	public static class Time
	{
		public static float deltaTime { get { return 1f / 60f; } }
		public static float time;
		public static int frameCount;
	}

	public static class Screen
	{
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}

	public enum KeyCode
	{
		Escape = 27,
		Mouse0 = 323,
		Mouse1 = 324,
		JoystickButton0 = 330,
	}

	public enum TouchPhase { Began, Moved, Stationary }

	public struct Touch
	{
		public TouchPhase phase;
	}

	public static class Input
	{
		/// <summary>Keys held in this frame, set by the host.</summary>
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
		/// <summary>Axis values of this frame by axis name, set by the host.</summary>
		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		static HashSet<KeyCode> heldBefore = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get; set; }
		public static int touchCount { get { return 0; } }
		public static Touch[] touches { get { return new Touch[0]; } }

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && heldBefore.Contains(key); }
		public static float GetAxisRaw(string axisName) {
			float value;
			return axes.TryGetValue(axisName, out value) ? value : 0;
		}

		internal static void EndFrame() {
			heldBefore = new HashSet<KeyCode>(held);
		}
	}
}
