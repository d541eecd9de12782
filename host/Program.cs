// The start: loads the first level, then reads one command a line on standard input in place of
// mouse, keyboard and gamepad, runs frames through the engine stand-in and prints a text screen.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

static class Program
{
	static void Main(string[] args) {
		World.Register();
		Engine.LoadLevel("Start");
		string line;
		while (!Engine.quitRequested && (line = Console.ReadLine()) != null) {
			if (line.Trim().Length > 0) {
				Console.WriteLine("> " + line.Trim());
				string said = Run(line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries));
				if (said.Length > 0) {
					Console.WriteLine(said);
				}
			}
		}
		if (Engine.quitRequested) {
			Console.WriteLine("quit");
		}
	}

	static float Number(string text) {
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>Runs one command; what it says back, or an empty string.</summary>
	public static string Run(string[] words) {
		try {
			switch (words[0]) {
				case "wait":
					Frames(int.Parse(words[1]));
					return "";
				case "press":
					Input.mousePosition = new Vector3(Number(words[1]), Number(words[2]), 0);
					Input.held.Add(KeyCode.Mouse0);
					Frames(1);
					return "";
				case "release":
					Input.held.Remove(KeyCode.Mouse0);
					Frames(1);
					return "";
				case "rightclick":
					return HoldOneFrame(KeyCode.Mouse1);
				case "click":
					GameObject target = Find(words[1]);
					if (target == null) {
						return "no active object named " + words[1];
					}
					target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
					Frames(1);
					return "";
				case "key":
					KeyCode key;
					if (!Enum.TryParse(words[1], true, out key)) {
						return "no key named " + words[1];
					}
					return HoldOneFrame(key);
				case "button":
					ControllerButton button;
					if (!Enum.TryParse(words[1], true, out button)) {
						return "no button named " + words[1];
					}
					return HoldOneFrame(Inputs.GetButtonKey(button, int.Parse(words[2])));
				case "stick":
					int player = int.Parse(words[1]);
					Input.axes[Inputs.GetAxisName(ControllerAxis.LX, player)] = Number(words[2]);
					Input.axes[Inputs.GetAxisName(ControllerAxis.LY, player)] = Number(words[3]);
					Frames(1);
					Input.axes.Clear();
					return "";
				case "show":
					return Show();
			}
		} catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException) {
			return "missing or wrong argument: " + string.Join(" ", words);
		}
		return "unknown command: " + words[0];
	}

	static string HoldOneFrame(KeyCode key) {
		bool wasHeld = Input.held.Contains(key);
		Input.held.Add(key);
		Frames(1);
		if (!wasHeld) {
			Input.held.Remove(key);
		}
		return "";
	}

	static void Frames(int count) {
		while (count-- > 0 && !Engine.quitRequested) {
			Engine.Frame();
		}
	}

	/// <summary>The active object of that name, the one the pointer would press.</summary>
	static GameObject Find(string name) {
		foreach (GameObject root in Engine.Roots) {
			Transform found = root.GetComponentsInChildren<Transform>().FirstOrDefault(t => t.name == name);
			if (found != null) {
				return found.gameObject;
			}
		}
		return null;
	}

	static IEnumerable<T> All<T>() {
		return Engine.Roots.ToArray().SelectMany(r => r.GetComponentsInChildren<T>());
	}

	static string Show() {
		List<string> lines = new List<string>();
		lines.Add(string.Format("frame {0}  level {1}  state {2}  music {3}", Time.frameCount, Engine.loadedLevel, PuppetMaster.gameState, AudioController.music ?? "none"));
		lines.Add("sounds: " + string.Join(", ", AudioController.sounds.Select(s => s.Key + " " + s.Value)));
		lines.Add("pages: " + string.Join(", ", All<UIPage>().Where(p => p.isOpen && p.gameObject.activeInHierarchy).Select(p => p.name)));
		UIPage hud = UI.GetPage("hud", false);
		tk2dClippedSprite fill = hud != null ? hud.GetComponentInChildren<tk2dClippedSprite>() : null;
		if (fill != null) {
			lines.Add(string.Format("hud fill {0:0.00}", fill.clipTopRight.x));
		}
		Camera cam = GameHelper.instance != null ? GameHelper.instance.cam : null;
		foreach (Flock flock in All<Flock>()) {
			Vector3 p = flock.transform.position;
			if (flock is MyFlock) {
				lines.Add(string.Format("my flock: {0} units at ({1:0}, {2:0}) target ({3:0}, {4:0})", flock.flockies.Count, p.x, p.y, flock.target.x, flock.target.y));
			} else {
				Vector3 s = cam != null ? cam.WorldToScreenPoint(p) : Vector3.zero;
				lines.Add(string.Format("flock {0}: {1} units, {2} dead at ({3:0}, {4:0}) screen ({5:0}, {6:0})", flock.name, flock.flockies.Count, flock.deadOnes.Count, p.x, p.y, s.x, s.y));
			}
		}
		if (cam != null) {
			lines.Add(string.Format("camera at ({0:0}, {1:0})", cam.transform.position.x, cam.transform.position.y));
		}
		return string.Join("\n", lines);
	}
}
