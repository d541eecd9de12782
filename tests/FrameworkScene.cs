// The framework tests' scene: each test builds its own objects on the engine stand-in, in the game
// state Play, and they go when it ends. What the process keeps once (PuppetMaster, a UI, Inputs)
// is reused if there, made and then removed if not.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>The FPI the framework's UI calls by name in these tests; it notes each call.</summary>
public class FwFPI : MonoBehaviour {
	public List<string> calls = new List<string>();
	public void Press(UIItem item) { calls.Add("Press " + item.name); }
	public void Other(UIItem item) { calls.Add("Other " + item.name); }
}

/// <summary>Notes the messages its object gets and counts its updates.</summary>
public class FwProbe : MonoBehaviour {
	public List<string> got = new List<string>();
	public int updates;
	void Update() { updates++; }
	void OnInstantiate() { got.Add("Instantiate"); }
	void OnPool() { got.Add("Pool"); }
	void OnHighlight(bool instant) { got.Add("Highlight"); }
	void OnUnHighlight(bool instant) { got.Add("UnHighlight"); }
	void OnUnavailable() { got.Add("Unavailable"); }
}

public abstract class FrameworkScene : IDisposable {
	readonly HashSet<GameObject> before = new HashSet<GameObject>();
	readonly GameState state = PuppetMaster.gameState;
	readonly TextWriter console = Console.Out;
	readonly StringWriter printed = new StringWriter();
	readonly GameHelper helper = GameHelper.instance;
	readonly bool ingame = GameMaster.ingame;
	UI ui;
	MonoBehaviour fpiBefore;
	protected FwFPI fpi;

	protected FrameworkScene() {
		foreach (GameObject root in Engine.Roots) {
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
				before.Add(t.gameObject);
			}
		}
		Input.held.Clear();
		Input.axes.Clear();
		foreach (UIControl open in UIControl.controlled.ToArray()) {
			if (open && open.GetComponent<UIPage>() != null) {
				open.GetComponent<UIPage>().Close(true, true);
			}
		}
		typeof(Inputs).GetField("suspend", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, 0);
		if (Object.FindObjectOfType<Inputs>() == null) {
			new GameObject("fwInputs", typeof(Inputs));
		}
		PuppetMaster.gameState = GameState.Play;
		if (PuppetMaster.instance == null) {
			Object.Destroy(new GameObject("fwFirstPuppet", typeof(Puppet)));
		}
		Console.SetOut(printed);
	}

	public void Dispose() {
		Input.held.Clear();
		Input.axes.Clear();
		if (ui) {
			ui._FPI = fpiBefore;
		}
		foreach (GameObject root in Engine.Roots) {
			if (root.GetComponent<PuppetMaster>() != null) {
				continue;
			}
			foreach (Transform t in root.GetComponentsInChildren<Transform>(true)) {
				if (!before.Contains(t.gameObject) && (t.parent == null || before.Contains(t.parent.gameObject))) {
					Object.Destroy(t.gameObject);
				}
			}
		}
		Engine.Frame();
		PuppetMaster.gameState = state;
		GameHelper.instance = helper;
		GameMaster.ingame = ingame;
		Console.SetOut(console);
		Assert.DoesNotContain("Error:", printed.ToString());
	}

	protected static void Frames(int count) {
		while (count-- > 0) {
			Engine.Frame();
		}
	}

	protected static Puppet NewPuppet(string name) {
		return new GameObject(name, typeof(Puppet)).GetComponent<Puppet>();
	}

	/// <summary>A GameplayCamera rig following a target at (400, 0), wanted at the screen's centre.</summary>
	protected static GameplayCamera NewCamera() {
		GameObject rig = Asleep("fwCameraRig");
		rig.AddComponent<Puppet>();
		GameplayCamera follow = rig.AddComponent<GameplayCamera>();
		Child(rig, "fwCamera", typeof(Camera), typeof(tk2dCamera));
		follow.switchElast = 0.9f;
		follow.switchAccel = 2;
		follow.switchMaxSpeed = 30;
		rig.SetActive(true);
		follow.wantedPosition = new Vector2(960, 540);
		follow.toFollow = new GameObject("fwFollowed").transform;
		follow.toFollow.position = new Vector3(400, 0, 0);
		return follow;
	}

	protected static void Hold(KeyCode key) {
		Input.held.Add(key);
		Frames(1);
		Input.held.Remove(key);
	}

	protected static void Tune(UIReaction reaction, ReactionTrigger trigger, string field, object value) {
		reaction.trigger = trigger;
		World.Set(reaction, field, value);
	}

	/// <summary>An inactive root: what is added under it wakes when it is activated, as a level does.</summary>
	protected static GameObject Asleep(string name) {
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	/// <summary>A child with components, made under a parent that is not yet active.</summary>
	protected static GameObject Child(GameObject parent, string name, params Type[] types) {
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		foreach (Type t in types) {
			go.AddComponent(t);
		}
		return go;
	}

	/// <summary>The process's UI (the game's, or one made here) calling this test's FPI.</summary>
	protected UI Ui() {
		ui = Object.FindObjectOfType<UI>();
		if (ui == null) {
			ui = new GameObject("fwUIRoot", typeof(UI)).GetComponent<UI>();
		}
		fpiBefore = ui._FPI;
		fpi = new GameObject("fwFPI", typeof(FwFPI)).GetComponent<FwFPI>();
		ui._FPI = fpi;
		Assert.Same(ui, UI.instance);
		return ui;
	}

	/// <summary>A Shaker on a puppet, in a session already begun, so that it only registers itself.</summary>
	protected static Shaker NewShaker() {
		GameMaster.ingame = true;
		GameHelper.instance = new GameHelper();
		return new GameObject("fwShaker", typeof(Puppet), typeof(Shaker)).GetComponent<Shaker>();
	}

}
