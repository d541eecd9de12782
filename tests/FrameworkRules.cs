// Tests of the rules the framework's jobs rest on, related cases together, in process on objects of
// the engine stand-in.
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FrameworkRules : FrameworkScene {

	[Fact]
	public void PuppetMasterRunsHigherPriorityFirstAndEachPhaseInItsOwnLoop() {
		Puppet pup = NewPuppet("fwScheduled");
		List<string> ran = new List<string>();
		// Seeded with 7, so the 150 priorities, each from -50 to 49, are the same on every run.
		// Ties give the same "U" string, so their order among themselves cannot change the
		// expected list.
		System.Random random = new System.Random(7);
		List<int> priorities = new List<int>();
		for (int i = 0; i < 150; i++) {
			int priority = random.Next(-50, 50);
			priorities.Add(priority);
			pup.SetUpdate(() => ran.Add("U" + priority), "u" + i, UpdatePhase.Update, priority);
		}
		pup.SetUpdate(() => ran.Add("L"), "late", UpdatePhase.LateUpdate, 100);
		pup.SetUpdate(() => ran.Add("F"), "fixed", UpdatePhase.FixedUpdate, -100);
		// The last update, at -100, removes itself and adds a 0-frame delay at priority 100. The
		// delay still runs in this frame's Update loop, after the updates already queued and
		// before the LateUpdate "L". The FixedUpdate "F" comes first.
		pup.SetUpdate(() => {
			pup.SetUpdate(null, "adds");
			pup.WaitToDo(() => ran.Add("added"), 0, null, UpdatePhase.Update, 100);
		}, "adds", UpdatePhase.Update, -100);
		Engine.Frame();
		List<string> expected = priorities.OrderByDescending(p => p).Select(p => "U" + p).ToList();
		expected.Insert(0, "F");
		expected.Add("added");
		expected.Add("L");
		Assert.Equal(expected, ran);

		// The delay that ended in its round is used again, listed once, so it waits its frame.
		pup.CancelUpdate();
		ran.Clear();
		// A delay of 1 stays silent on the first frame and fires on the second.
		pup.WaitToDo(() => ran.Add("reused"), 1);
		Engine.Frame();
		Assert.Empty(ran);
		Engine.Frame();
		Assert.Equal(new[] { "reused" }, ran);
	}

	[Fact]
	public void ADelayFiresOnItsNPlusFirstFrameAndNotWhilePausedOrOutOfItsState() {
		Puppet pup = NewPuppet("fwDelays");
		List<string> fired = new List<string>();
		int frame = 0;
		pup.WaitToDo(() => fired.Add("two " + frame), 2);
		pup.WaitToDo(() => fired.Add("held " + frame), 2, "held");
		pup.PauseWaitToDo("held");
		pup.WaitToDo(() => fired.Add("replaced " + frame), 0, "swap");
		pup.WaitToDo(() => fired.Add("swap " + frame), 0, "swap");
		// Frames 4 and 5 are Title and do not count. The "swap" tag's second delay replaces the
		// first and fires on frame 1. "two" fires on its third counted frame, frame 3. "held"
		// counts only from frame 3, when it is unpaused, then frames 6 and 7.
		for (frame = 1; frame <= 8; frame++) {
			if (frame == 3) {
				pup.UnPauseWaitToDo("held");
			}
			PuppetMaster.gameState = frame == 4 || frame == 5 ? GameState.Title : GameState.Play;
			Engine.Frame();
		}
		Assert.Equal(new[] { "swap 1", "two 3", "held 7" }, fired);
	}

	[Fact]
	public void ATweenTagHoldsWhilePausedOrOutOfStateAndEndsWithItsLongestTween() {
		Puppet pup = NewPuppet("fwTweens");
		float a = 0, b = 0, c = 0;
		Tweener longer = DOTween.To(() => a, x => a = x, 1, 0.5f);
		Tweener shorter = DOTween.To(() => b, x => b = x, 1, 0.25f);
		// The longest first, as the Shaker hands them.
		pup.Tween("pair", longer, shorter);
		pup.PauseTween("pair");
		Frames(5);
		PuppetMaster.gameState = GameState.Title;
		pup.UnPauseTween("pair");
		// Neither the paused frames nor the unpaused Title frames move anything.
		Frames(5);
		Assert.Equal((0f, 0f), (a, b));
		PuppetMaster.gameState = GameState.Play;
		// 0.25 s is 15 frames and 0.5 s is 30. After 20 Play frames, only the shorter tween is
		// done; after 32, a is 1. Once the longest tween ends the tag, neither tween reports
		// complete any more.
		Frames(20);
		Assert.True(shorter.IsComplete() && longer.IsPlaying());
		Frames(12);
		Assert.Equal(1, a);
		Assert.False(shorter.IsComplete() || longer.IsComplete());

		Tweener replaced = DOTween.To(() => c, x => c = x, 1, 1f);
		pup.Tween("one", replaced);
		// A second tween on the same tag stops the first, so c stays at 0.
		pup.Tween("one", DOTween.To(() => a, x => a = x, 0, 1f));
		Frames(2);
		Assert.Equal(0, c);
		Assert.False(replaced.IsPlaying());

		// The longest last: it still ends the tag, and the shorter waits for it.
		Tweener first = DOTween.To(() => b, x => b = x, 0, 0.25f), last = DOTween.To(() => c, x => c = x, 1, 0.5f);
		pup.Tween("reversed", first, last);
		Frames(20);
		Assert.True(first.IsComplete() && last.IsPlaying());
		Frames(12);
		Assert.False(first.IsComplete() || last.IsComplete());
	}

	[Fact]
	public void CallerCallsTheLastListenerFirstAndGoesOnWhenOneRemovesItself() {
		Caller caller = new Caller();
		List<string> heard = new List<string>();
		Action middle = null;
		middle = () => {
			heard.Add("middle");
			caller.CancelListen("fwSignal", middle);
		};
		caller.Listen("fwSignal", () => heard.Add("first"));
		caller.Listen("fwSignal", middle);
		caller.Listen("fwSignal", () => heard.Add("last"));
		caller.Call("fwSignal");
		caller.Call("fwSignal");
		// Listeners run last-registered first. middle takes itself off during the call, and the
		// call still goes on to first; the second call hears only last and first.
		Assert.Equal(new[] { "last", "middle", "first", "last", "first" }, heard);
	}

	[Fact]
	public void InputsRepeatAfterTheFirstCooldownThenTheRepeatOneAndAtOnceOnATurnAlsoForAnyPlayerAndReadShouldersLikeTriggers() {
		List<string> got = new List<string>();
		int frame = 0;
		Action button = () => got.Add("b" + frame);
		Action<Vector2> pad = v => got.Add((v.x > 0 ? "r" : "l") + frame);
		// Player 0 listens to every player's X; player 2 holds it.
		Action any = () => got.Add("x" + frame);
		float shoulders = 0;
		Action<Vector2> shoulder = v => shoulders += v.x;
		// Each repeat waits 5 frames first and then 2 each time. Held from frame 1, B fires on
		// frames 1, 6, 8, 10 and 12.
		Inputs.RegisterControl(InputPhase.ButtonRepeat, ControllerButton.B, 5, button, 5, 2);
		Inputs.RegisterControl(InputPhase.AxisRepeat, AxisedControl.DPad, 5, pad, 5, 2);
		// Player 0 hears X from any player, here player 2.
		Inputs.RegisterControl(InputPhase.ButtonRepeat, ControllerButton.X, 0, any, 5, 2);
		Inputs.RegisterControl(InputPhase.AxisContinuous, AxisedControl.ShoulderButtons, 5, shoulder);
		Input.held.Add(Inputs.GetButtonKey(ControllerButton.B, 5));
		Input.held.Add(Inputs.GetButtonKey(ControllerButton.X, 2));
		Input.held.Add(Inputs.GetButtonKey(ControllerButton.RB, 5));
		for (frame = 1; frame <= 12; frame++) {
			// The D-pad turns left at frame 10, and the pad reports l from that frame on. In each
			// frame, the order is x, b, then the pad.
			Input.axes[Inputs.GetAxisName(ControllerAxis.DX, 5)] = frame < 10 ? 1 : -1;
			Engine.Frame();
		}
		Inputs.UnRegisterControl(InputPhase.ButtonRepeat, ControllerButton.B, 5, button);
		Inputs.UnRegisterControl(InputPhase.AxisRepeat, AxisedControl.DPad, 5, pad);
		Inputs.UnRegisterControl(InputPhase.ButtonRepeat, ControllerButton.X, 0, any);
		Inputs.UnRegisterControl(InputPhase.AxisContinuous, AxisedControl.ShoulderButtons, 5, shoulder);
		Assert.Equal(new[] { "x1", "b1", "r1", "x6", "b6", "r6", "x8", "b8", "r8", "x10", "b10", "l10", "x12", "b12", "l12" }, got);
		// RB counts up, as the right trigger does.
		Assert.Equal(12, shoulders);
	}

	[Fact]
	public void InputsFollowRemapsLoseASuspendedFrameDeliverACancelledAxisAgainAndLetACallbackRemoveOthers() {
		List<string> got = new List<string>();
		KeyCode sixB = Inputs.GetButtonKey(ControllerButton.B, 6);
		// Player 6's B also answers to Escape, and player 7 reads player 5's keys. Both binds are
		// removed before any frame, yet escape and seven still fire once.
		Inputs.keybinds[sixB] = new List<KeyCode> { KeyCode.Escape };
		Inputs.playerbinds[7] = 5;
		Action escape = () => got.Add("escape"), seven = () => got.Add("seven");
		Action<Vector2> stick = v => {
			got.Add("stick");
			if (got.Count == 3) {
				Inputs.CancelLastAxis();
			}
		};
		Inputs.RegisterControl(InputPhase.ButtonDown, ControllerButton.B, 6, escape);
		Inputs.RegisterControl(InputPhase.ButtonDown, ControllerButton.Y, 7, seven);
		Inputs.RegisterControl(InputPhase.AxisRepeat, AxisedControl.RightStick, 5, stick, 5, 2);
		// A callback that takes itself and the other one off the same axis.
		Action<Vector2> other = v => got.Add("other"), both = null;
		both = v => {
			got.Add("both");
			Inputs.UnRegisterControl(InputPhase.AxisRepeat, AxisedControl.LeftStick, 5, other);
			Inputs.UnRegisterControl(InputPhase.AxisRepeat, AxisedControl.LeftStick, 5, both);
		};
		Inputs.RegisterControl(InputPhase.AxisRepeat, AxisedControl.LeftStick, 5, other);
		Inputs.RegisterControl(InputPhase.AxisRepeat, AxisedControl.LeftStick, 5, both);
		Inputs.keybinds.Remove(sixB);
		Inputs.playerbinds.Remove(7);
		Hold(KeyCode.Escape);
		Hold(Inputs.GetButtonKey(ControllerButton.Y, 5));
		// The suspended frame loses the second Escape press, so "escape" is heard only once.
		Inputs.SuspendThisFrame();
		Hold(KeyCode.Escape);
		// The first stick call is the third entry. It cancels the axis, so the stick is delivered
		// again within the three frames.
		Input.axes[Inputs.GetAxisName(ControllerAxis.RY, 5)] = 1;
		Frames(3);
		Input.axes.Clear();
		Input.axes[Inputs.GetAxisName(ControllerAxis.LX, 5)] = 1;
		// Only both runs: it takes other off before other's turn.
		Frames(1);
		Inputs.UnRegisterControl(InputPhase.ButtonDown, ControllerButton.B, 6, escape);
		Inputs.UnRegisterControl(InputPhase.ButtonDown, ControllerButton.Y, 7, seven);
		Inputs.UnRegisterControl(InputPhase.AxisRepeat, AxisedControl.RightStick, 5, stick);
		Assert.Equal(new[] { "escape", "seven", "stick", "stick", "both" }, got);
	}

	[Fact]
	public void APooledPuppetComesBackEnabledForTheGameStateOfTheMoment() {
		Engine.RegisterPrefab("fw/stateful", () => {
			GameObject go = new GameObject("fwStateful", typeof(Puppet), typeof(FwProbe));
			go.GetComponent<Puppet>().poolPath = "fw/stateful";
			return go;
		});
		GameObject pooled = Puppet.instantiate("fw/stateful");
		Puppet pup = pooled.GetComponent<Puppet>();
		FwProbe probe = pooled.GetComponent<FwProbe>();
		pup.Pool();
		Assert.False(probe.enabled);
		PuppetMaster.gameState = GameState.Title;
		// Handed out in Title, the pooled puppet and its probe stay disabled. Two Play frames
		// enable them, and the probe updates twice.
		Assert.Same(pooled, Puppet.instantiate("fw/stateful"));
		Assert.False(pup.enabled || probe.enabled);
		PuppetMaster.gameState = GameState.Play;
		Frames(2);
		Assert.True(pup.enabled && probe.enabled);
		Assert.Equal(2, probe.updates);
	}

	[Fact]
	public void OpeningAPageClosesTheOtherOneOfItsGroupOnceItsReactionEnds() {
		Ui();
		GameObject root = Asleep("fwPages");
		UIPage first = Child(root, "fwFirstPage", typeof(UIPage), typeof(UIReactionScale)).GetComponent<UIPage>();
		UIPage second = Child(root, "fwSecondPage", typeof(UIPage)).GetComponent<UIPage>();
		first.GetComponent<UIReactionScale>().trigger = ReactionTrigger.OpenClose;
		first.group = second.group = "fwPageGroup";
		root.SetActive(true);
		first.Open(true, false);
		// Opening second closes first. first stays active while its scale reaction plays back, and
		// 15 frames later it is inactive. second has no reaction, so reopening first hides second
		// at once.
		second.Open(false, false);
		Assert.True(second.isOpen && !first.isOpen && first.gameObject.activeSelf);
		Frames(15);
		Assert.False(first.gameObject.activeSelf);
		first.Open(false, false);
		Assert.False(second.isOpen || second.gameObject.activeSelf);
	}

	[Fact]
	public void AButtonCallsItsFPIMethodByNameButNotWhileItsControlHoldsBack() {
		Ui();
		GameObject root = Asleep("fwHoldback");
		GameObject page = Child(root, "fwHoldPage", typeof(UIPage), typeof(UIReactionScale), typeof(UIControl));
		// The page opens over 0.3 s, 18 frames. After 15, the control still holds back, and Select
		// calls nothing. Select(true) gets through, and after 8 more frames, 23 in all, a plain
		// Select works too.
		Tune(page.GetComponent<UIReactionScale>(), ReactionTrigger.OpenClose, "time", 0.3f);
		UIButton button = Child(page, "fwHeld", typeof(UIButton)).GetComponent<UIButton>();
		button.function = "Press";
		root.SetActive(true);
		page.GetComponent<UIPage>().Open(false, false);
		Frames(15);
		button.Select();
		Assert.Empty(fpi.calls);
		button.Select(true);
		Frames(8);
		button.Select();
		Assert.Equal(new[] { "Press fwHeld", "Press fwHeld" }, fpi.calls);
	}

	[Fact]
	public void ABlockingPageInFrontHoldsTheControlsBehindItUntilItCloses() {
		Ui();
		GameObject root = Asleep("fwStack");
		GameObject back = Child(root, "fwBackPage", typeof(UIPage), typeof(UIControl));
		GameObject front = Child(root, "fwFrontPage", typeof(UIPage), typeof(UIControl));
		front.GetComponent<UIControl>().allowPagesBehind = false;
		// The front page sits nearer, at z -10, and blocks the pages behind it. A reaches only its
		// button until it closes; the next A then reaches the back page.
		front.transform.localPosition = new Vector3(0, 0, -10);
		Child(back, "fwBackButton", typeof(UIButton)).GetComponent<UIButton>().function = "Press";
		Child(front, "fwFrontButton", typeof(UIButton)).GetComponent<UIButton>().function = "Other";
		root.SetActive(true);
		back.GetComponent<UIPage>().Open(true, false);
		front.GetComponent<UIPage>().Open(true, false);
		Frames(15);
		KeyCode a = Inputs.GetButtonKey(ControllerButton.A, 1);
		Hold(a);
		Frames(1);
		front.GetComponent<UIPage>().Close(true);
		Hold(a);
		Assert.Equal(new[] { "Other fwFrontButton", "Press fwBackButton" }, fpi.calls);
	}

	/// <summary>An open page with a button and, right of it, a subcategory of two buttons, the first its default.</summary>
	UIButton[] Subcategory() {
		Ui();
		GameObject root = Asleep("fwSubs");
		GameObject page = Child(root, "fwSubPage", typeof(UIPage), typeof(UIControl));
		Child(page, "fwOutside", typeof(UIButton)).GetComponent<UIButton>().function = "Other";
		UIControlSubcategory sub = Child(page, "fwSub", typeof(UIControlSubcategory)).GetComponent<UIControlSubcategory>();
		sub.function = "";
		sub.transform.localPosition = new Vector3(200, 0, 0);
		UIButton[] inner = new UIButton[2];
		for (int i = 0; i < 2; i++) {
			inner[i] = Child(sub.gameObject, "fwInner" + i, typeof(UIButton), typeof(FwProbe)).GetComponent<UIButton>();
			inner[i].function = "Press";
			inner[i].transform.localPosition = new Vector3(0, -100 * i, 0);
		}
		sub.defaultHighlighted = inner[0];
		root.SetActive(true);
		page.GetComponent<UIPage>().Open(true, false);
		Frames(15);
		return inner;
	}

	[Fact]
	public void ASubcategoryHighlightsItsDefaultAndTakesTheStickAmongItsButtons() {
		UIButton[] inner = Subcategory();
		// LX moves from fwOutside onto the subcategory, which highlights fwInner0. LY -1 then
		// moves to fwInner1, 100 units below.
		Stick(ControllerAxis.LX, 1);
		Assert.Equal("Highlight", inner[0].GetComponent<FwProbe>().got.Last());
		Stick(ControllerAxis.LY, -1);
		Hold(Inputs.GetButtonKey(ControllerButton.A, 1));
		Assert.Equal(new[] { "Press fwInner1" }, fpi.calls);
	}

	[Fact]
	public void OnceTheStickIsOnASubcategoryAPressesTheDefaultItHighlighted() {
		Subcategory();
		Stick(ControllerAxis.LX, 1);
		// A right after entering presses the default, fwInner0.
		Hold(Inputs.GetButtonKey(ControllerButton.A, 1));
		Assert.Equal(new[] { "Press fwInner0" }, fpi.calls);
	}

	[Fact]
	public void SpacifyAndTimifyGroupAndPadSmallValues() {
		// timify(60000) shows that the first field can take more than two digits.
		Assert.Equal(new[] { "999", "1,000", "-1,234", "-1,234,567", "00:00:90", "100:00:00" }, new[] { UI.spacify(999), UI.spacify(1000), UI.spacify(-1234), UI.spacify(-1234567), UI.timify(9), UI.timify(60000) });
	}

	[Fact]
	public void SerializedDictionariesKeepKeysAndValuesAlignedThroughAddRemoveAndRemoveFromValue() {
		GameObject x = new GameObject("fwX"), y = new GameObject("fwY");
		SerializedDictionary1 one = new SerializedDictionary1();
		foreach (string key in new[] { "a", "b", "c", "d" }) {
			one.Add(key, key == "d" ? y : x);
		}
		// "a" is removed, "missing" is ignored, and RemoveFromValue(x) takes "b" off. "c" and "d"
		// remain, and found ends as d's value, y.
		one.Add("c", y);
		one.Remove("a");
		one.Remove("missing");
		one.RemoveFromValue(x);
		one.startLud();
		Object found;
		Assert.False(one.TryGetValue("a", out found) || one.TryGetValue("b", out found));
		Assert.True(one.TryGetValue("c", out found) && one.TryGetValue("d", out found));
		Assert.Same(y, found);

		SerializedDictionary2 two = new SerializedDictionary2();
		SerializedDictionary3 three = new SerializedDictionary3();
		foreach (string key in new[] { "a", "b", "a", "c" }) {
			// The tags come from lud.Count at each Add: a0, b1, then a, with the count still 2,
			// then c2. Removing "a" drops that key altogether, and TryGetValue leaves null.
			two.Add(key, new List<string> { key + two.lud.Count });
			three.Add(key, new List<StringPair> { new StringPair(key, key + three.lud.Count) });
		}
		two.Remove("a");
		three.Remove("a");
		two.startLud();
		three.startLud();
		List<string> strings;
		List<StringPair> pairs;
		Assert.False(two.TryGetValue("a", out strings));
		Assert.False(three.TryGetValue("a", out pairs));
		Assert.Null(strings);
		foreach (string key in new[] { "b", "c" }) {
			Assert.True(two.TryGetValue(key, out strings));
			Assert.True(three.TryGetValue(key, out pairs));
			Assert.Equal((key + (key == "b" ? 1 : 2), key), (strings[0], pairs[0].one));
			Assert.Equal(strings[0], pairs[0].two);
		}
	}

	[Fact]
	public void AClassModelsControlNavigatesTheButtonsOfItsItemAndLeavesItsInnerControlInPlace() {
		Ui();
		GameObject model = Engine.BuildAsleep(() => new GameObject("fwNavModel", typeof(UIClassModel), typeof(UIControl)));
		GameObject root = Asleep("fwClassNav");
		GameObject page = Child(root, "fwClassPage", typeof(UIPage), typeof(UIClass));
		page.GetComponent<UIClass>().model = model.GetComponent<UIClassModel>();
		Child(page, "fwClassButton", typeof(UIButton)).GetComponent<UIButton>().function = "Press";
		GameObject inner = Child(page, "fwInnerControl", typeof(UIControl));
		root.SetActive(true);
		page.GetComponent<UIPage>().Open(true, false);
		Frames(15);
		Hold(Inputs.GetButtonKey(ControllerButton.A, 1));
		Assert.Equal(new[] { "Press fwClassButton" }, fpi.calls);
		// The model's control moves the highlight among the item's buttons. The inner control
		// stays under the page.
		Assert.Same(page.transform, inner.transform.parent);
	}

	[Fact]
	public void WithTheMouseAPageOpensWithNothingHighlightedAndTheStickMovesOnFromTheButtonPointedAt() {
		UI ui = Ui();
		// The UI is shared, so finally restores controller use.
		ui._usesControllers = false;
		try {
			GameObject root = Asleep("fwMouse");
			GameObject page = Child(root, "fwMousePage", typeof(UIPage), typeof(UIControl));
			UIButton[] buttons = new UIButton[2];
			for (int i = 0; i < 2; i++) {
				buttons[i] = Child(page, "fwMouse" + i, typeof(UIButton)).GetComponent<UIButton>();
				buttons[i].function = "Press";
				buttons[i].transform.localPosition = new Vector3(i * 100, 0, 0);
			}
			root.SetActive(true);
			page.GetComponent<UIPage>().Open(true, false);
			Frames(15);
			// With the mouse, the page opens with nothing highlighted: stick and A call nothing.
			// After fwMouse0 is highlighted, as a pointer would do, LX moves the highlight on to
			// fwMouse1.
			Stick(ControllerAxis.LX, 1);
			Hold(Inputs.GetButtonKey(ControllerButton.A, 1));
			Assert.Empty(fpi.calls);
			buttons[0].Highlight();
			Stick(ControllerAxis.LX, 1);
			Hold(Inputs.GetButtonKey(ControllerButton.A, 1));
			Assert.Equal(new[] { "Press fwMouse1" }, fpi.calls);
		} finally {
			ui._usesControllers = true;
		}
	}

	static void Stick(ControllerAxis axis, float value) {
		Input.axes[Inputs.GetAxisName(axis, 1)] = value;
		Frames(1);
		// A frame at rest after the push, so the next push starts fresh.
		Input.axes.Clear();
		Frames(1);
	}

	[Fact]
	public void ATwoWayReactionRestsAtItsBeginWhenItsButtonWakesAndReversesInPlace() {
		Ui();
		GameObject root = Asleep("fwTwoWay");
		UIButton button = Child(root, "fwTwoWayButton", typeof(UIReactionScale), typeof(UIButton)).GetComponent<UIButton>();
		UIReactionScale scale = button.GetComponent<UIReactionScale>();
		scale.trigger = ReactionTrigger.SelectUnselect;
		scale.begin = new Vector2(0.5f, 0.5f);
		scale.end = new Vector2(1.5f, 1.5f);
		button.function = "Press";
		root.SetActive(true);
		// The button wakes at the begin scale 0.5. UnSelect turns the grow back from where it
		// stands, so one frame later the scale is below its selected size.
		Assert.Equal(0.5f, button.transform.localScale.x);
		button.Select();
		Frames(3);
		float selected = button.transform.localScale.x;
		button.UnSelect();
		Frames(1);
		Assert.InRange(button.transform.localScale.x, 0.5f, selected - 0.01f);
	}
}
