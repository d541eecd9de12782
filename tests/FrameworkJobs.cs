// One short test for each of the framework's jobs, in process, through the framework's own classes
// on objects of the engine stand-in.
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class FrameworkJobs : FrameworkScene {
	static readonly Color Red = new Color(1, 0, 0, 1), Blue = new Color(0, 0, 1, 1);

	[Fact]
	public void PuppetRunsUpdatesDelaysTweensListensAndControlsOnlyInItsStateAndUnpaused() {
		Puppet pup = NewPuppet("fwPuppet");
		pup.myPlayer = 5;
		int updates = 0, delays = 0, heard = 0, plain = 0, pressed = 0;
		float value = 0;
		pup.SetUpdate(() => updates++, "count");
		pup.WaitToDo(() => delays++, 3);
		pup.Tween("move", DOTween.To(() => value, x => value = x, 1, 1f).SetEase(Ease.Linear));
		pup.Listen<int>("fwHeard", n => heard += n);
		pup.Listen("fwPlain", () => plain++);
		pup.RegisterControl(InputPhase.ButtonDown, ControllerButton.A, () => pressed++, "press");
		KeyCode a = Inputs.GetButtonKey(ControllerButton.A, 5);
		// Two frames in Play: updates reaches 2, the delay has counted two of its four frames, and
		// the tween has moved off 0.
		Frames(2);

		// In Title, nothing of the puppet may run. A full press and release, two quiet frames and
		// both signals must leave every counter where Play left it, and value must stay at
		// stopped.
		PuppetMaster.gameState = GameState.Title;
		float stopped = value;
		Input.held.Add(a);
		Frames(1);
		Input.held.Remove(a);
		Frames(2);
		PuppetMaster.gameCaller.Call("fwHeard", 1);
		PuppetMaster.gameCaller.Call("fwPlain");
		Assert.Equal((2, 0, stopped, 0, 0, 0), (updates, delays, value, heard, plain, pressed));

		PuppetMaster.gameState = GameState.Play;
		// The key was released for two frames, so adding it again is a fresh down edge: held
		// differs from heldBefore for one frame only. Holding it for two frames therefore gives
		// one ButtonDown.
		Input.held.Add(a);
		Frames(2);
		PuppetMaster.gameCaller.Call("fwHeard", 1);
		PuppetMaster.gameCaller.Call("fwPlain");
		// Two more Play frames bring updates to 4. The delay, with two frames already counted,
		// fires on its fourth (3 + 1), so delays is 1.
		Assert.Equal((4, 1, 1, 1, 1), (updates, delays, heard, plain, pressed));
		Assert.True(value > stopped);

		// A pause stops updates without leaving Play: two paused frames keep the count at 4, and
		// one frame after Resume brings it to 5.
		pup.Pause();
		Frames(2);
		Assert.Equal(4, updates);
		pup.Resume();
		Frames(1);
		Assert.Equal(5, updates);

		// Cancelling what was never listened to does nothing; cancelling all ends both kinds.
		pup.CancelListen("fwPlain", (Action)(() => plain++));
		// With no arguments, CancelListen drops both the int listener and the plain one, so both
		// counts stay at 1.
		pup.CancelListen();
		PuppetMaster.gameCaller.Call("fwHeard", 1);
		PuppetMaster.gameCaller.Call("fwPlain");
		Assert.Equal((1, 1), (heard, plain));
	}

	[Fact]
	public void PuppetMasterRunsStaticPuppetsByStateNamedOnesInTheirStatesAndCycleGameplayClearsPlay() {
		// Title update count by frame: Play 0, Paused 0, Title 1 and 2. The named puppet runs in
		// Play and in Paused, so it counts 1 and 2 and then stops for the two Title frames. The
		// tuple is therefore (2, 2).
		int title = 0, named = 0, play = 0, ended = 0;
		PuppetMaster.SetUpdate(() => title++, "fwTitle", GameState.Title);
		Puppet both = PuppetMaster.SetStaticPuppet("fwNamed", false, GameState.Play, GameState.Paused);
		Assert.Same(both, PuppetMaster.GetStaticPuppet("fwNamed"));
		both.SetUpdate(() => named++);
		// The tagged delay of 5 would fire within the six frames after CycleGameplay. play staying
		// at 0 shows the cycle dropped it.
		PuppetMaster.WaitToDo(() => play++, 5, "fwPlay");
		PuppetMaster.gameCaller.Listen("endGameplay", () => ended++);
		Frames(1);
		PuppetMaster.gameState = GameState.Paused;
		Frames(1);
		PuppetMaster.gameState = GameState.Title;
		Frames(2);
		Assert.Equal((2, 2), (title, named));

		PuppetMaster.gameState = GameState.Play;
		PuppetMaster.CycleGameplay();
		Frames(1);
		int last = named;
		Frames(5);
		// The cycle calls endGameplay once, stops the named puppet, whose count stays at last, and
		// leaves the Title update untouched.
		Assert.Equal((2, last, 0, 1), (title, named, play, ended));
		// Compares equal to null, as a destroyed UnityEngine.Object does.
		Assert.True(both == null);
		// PuppetMaster is static, so the Title update would outlive this test unless it is set
		// back to null.
		PuppetMaster.SetUpdate(null, "fwTitle", GameState.Title);
	}

	[Fact]
	public void PuppetPreloadsPoolsAndInstantiatesFromThePool() {
		// The factory builds the prefab on demand. poolPath tells the instance where Pool returns
		// it.
		Engine.RegisterPrefab("fw/pooled", () => {
			GameObject go = new GameObject("fwPooled", typeof(Puppet), typeof(FwProbe));
			go.GetComponent<Puppet>().poolPath = "fw/pooled";
			return go;
		});
		Puppet.preload("fw/pooled", 1, true);
		GameObject first = Puppet.instantiate("fw/pooled", new Vector3(5, 6, 0));
		Assert.Equal(new Vector3(5, 6, 0), first.transform.position);
		// The preloaded instance went through Pool before this first instantiate handed it out and
		// moved it to (5, 6).
		Assert.Equal(new[] { "Pool", "Instantiate" }, first.GetComponent<FwProbe>().got);
		Assert.True(first.GetComponent<Puppet>().enabled);

		// Pool disables the puppet and puts it back. The next instantiate gets that same object.
		// The pool is then empty, so the one after builds a new object, whose probe saw only
		// Instantiate.
		first.GetComponent<Puppet>().Pool();
		Assert.False(first.GetComponent<Puppet>().enabled);
		Assert.Same(first, Puppet.instantiate("fw/pooled"));
		GameObject second = Puppet.instantiate("fw/pooled");
		Assert.NotSame(first, second);
		Assert.Equal(new[] { "Instantiate" }, second.GetComponent<FwProbe>().got);
	}

	[Fact]
	public void CallerCallsTheListenersOfASignal() {
		Caller caller = new Caller();
		List<string> heard = new List<string>();
		Action plain = () => heard.Add("plain");
		caller.Listen("fwGo", plain);
		caller.Listen<int>("fwCount", n => heard.Add("count " + n));
		// Trace: fwGo and fwCount 3 are heard. fwNobody has no listener and throws nothing. fwGo
		// after CancelListen is silent, and so is fwCount 4 after Destroy.
		caller.Call("fwGo");
		caller.Call("fwCount", 3);
		caller.Call("fwNobody");
		caller.CancelListen("fwGo", plain);
		caller.Call("fwGo");
		caller.Destroy();
		caller.Call("fwCount", 4);
		Assert.Equal(new[] { "plain", "count 3" }, heard);
	}

	[Fact]
	public void InputsCallControlsOnButtonsAndAxes() {
		List<string> got = new List<string>();
		Action down = () => got.Add("down"), up = () => got.Add("up");
		Action<Vector2> stick = v => got.Add("stick " + v.x + " " + v.y);
		// Inputs is static, so every control registered here is taken off again at the end.
		Inputs.RegisterControl(InputPhase.ButtonDown, ControllerButton.A, 5, down);
		Inputs.RegisterControl(InputPhase.ButtonUp, ControllerButton.A, 5, up);
		Inputs.RegisterControl(InputPhase.AxisRepeat, AxisedControl.LeftStick, 5, stick);
		Input.held.Add(Inputs.GetButtonKey(ControllerButton.A, 5));
		Frames(3);
		Input.held.Clear();
		// A raw -0.5 on player 5's LY reaches the stick control as (0, -1): a whole step, with the
		// sign kept. A held over three frames gave one down, and the clear gave one up.
		Input.axes[Inputs.GetAxisName(ControllerAxis.LY, 5)] = -0.5f;
		Frames(1);
		Inputs.UnRegisterControl(InputPhase.ButtonDown, ControllerButton.A, 5, down);
		Inputs.UnRegisterControl(InputPhase.ButtonUp, ControllerButton.A, 5, up);
		Inputs.UnRegisterControl(InputPhase.AxisRepeat, AxisedControl.LeftStick, 5, stick);
		Assert.Equal(new[] { "down", "up", "stick 0 -1" }, got);
	}

	[Fact]
	public void UIGetMakesSubmittedPrefabsAndGroupsOpenVisitAndCloseTheirPages() {
		UI ui = Ui();
		GameObject prefab = Engine.BuildAsleep(() => {
			GameObject pack = new GameObject("fwPack", typeof(UIPack));
			foreach (string name in new[] { "fwPackA", "fwPackB" }) {
				GameObject page = new GameObject(name, typeof(UIPage));
				page.GetComponent<UIPage>().group = "fwPackGroup";
				page.transform.parent = pack.transform;
			}
			return pack;
		});
		// The pack's copy sits under the UI's transform and keeps its name "fwPack". Its pages
		// start closed.
		ui.submit(prefab, prefab);
		UIPage a = UI.GetPage("fwPackA");
		UIPage b = UI.GetPage("fwPackB");
		Assert.Equal("fwPack", a.transform.parent.name);
		Assert.Same(ui.transform, a.transform.parent.parent);
		Assert.False(a.isOpen || b.isOpen);

		UI.OpenGroup("fwPackGroup");
		Assert.True(a.isOpen && b.isOpen);
		UI.CloseGroup("fwPackGroup");
		Assert.False(a.isOpen || b.gameObject.activeSelf);
		List<string> visited = new List<string>();
		// DoToGroup wakes each closed page for the visit, since activeInHierarchy is True inside
		// it. Afterwards page a is inactive again.
		UI.DoToGroup("fwPackGroup", item => visited.Add(item.name + " " + item.gameObject.activeInHierarchy));
		Assert.Equal(new[] { "fwPackA True", "fwPackB True" }, visited);
		Assert.False(a.gameObject.activeSelf);
	}

	[Fact]
	public void UIButtonSelectCallsItsFPIMethodHighlightTakesOverAndUnavailableIgnoresSelect() {
		Ui();
		// The root starts inactive, so the fields set below are in place when SetActive(true)
		// wakes its children.
		GameObject root = Asleep("fwButtons");
		GameObject page = Child(root, "fwButtonPage", typeof(UIPage), typeof(UIControl));
		UIButton press = Child(page, "fwPress", typeof(UIButton), typeof(FwProbe)).GetComponent<UIButton>();
		UIButton other = Child(page, "fwOther", typeof(UIButton), typeof(FwProbe)).GetComponent<UIButton>();
		press.function = "Press";
		other.function = "Other";
		other.transform.localPosition = new Vector3(0, -100, 0);
		root.SetActive(true);
		page.GetComponent<UIPage>().Open(true, false);
		// Fifteen frames of 1/60 s, a quarter second, let the page finish opening before anything
		// is pressed.
		Frames(15);
		press.Select();
		other.Highlight();
		other.available = false;
		// other is unavailable, so Select only records Unavailable and calls no FPI method. The
		// only FPI call is the function of fwPress, logged as method name and object name. Each
		// button was unhighlighted once on waking; highlighting other then took the highlight from
		// press.
		other.Select();
		Assert.Equal(new[] { "Press fwPress" }, fpi.calls);
		Assert.Equal(new[] { "UnHighlight", "Highlight", "UnHighlight" }, press.GetComponent<FwProbe>().got);
		Assert.Equal(new[] { "UnHighlight", "UnHighlight", "Highlight", "Unavailable" }, other.GetComponent<FwProbe>().got);
	}

	[Fact]
	public void UIControlMovesTheHighlightByStickSelectsWithAAndItsReactionCallsFPI() {
		Ui();
		GameObject root = Asleep("fwNav");
		GameObject page = Child(root, "fwNavPage", typeof(UIPage), typeof(UIControl), typeof(UIControlReaction));
		UIControlReaction reaction = page.GetComponent<UIControlReaction>();
		reaction.function = "Other";
		// World.Set fills the reaction's buttons field, so X fires it.
		World.Set(reaction, "buttons", new[] { ControllerButton.X });
		for (int i = 0; i < 3; i++) {
			GameObject button = Child(page, "fwNav" + i, typeof(UIButton));
			button.GetComponent<UIButton>().function = "Press";
			button.transform.localPosition = new Vector3(i * 100, 0, 0);
		}
		root.SetActive(true);
		page.GetComponent<UIPage>().Open(false, false);
		Frames(15);
		// One frame of LX = 1 for player 1 moves the highlight from fwNav0 right to fwNav1, 100
		// units away, so A presses fwNav1. Player 2's X reaches the page's reaction, which calls
		// Other with the page's name.
		Input.axes[Inputs.GetAxisName(ControllerAxis.LX, 1)] = 1;
		Frames(1);
		Input.axes.Clear();
		Hold(Inputs.GetButtonKey(ControllerButton.A, 1));
		Frames(2);
		Hold(Inputs.GetButtonKey(ControllerButton.X, 2));
		Assert.Equal(new[] { "Press fwNav1", "Other fwNavPage" }, fpi.calls);
	}

	[Fact]
	public void UIReactionsTweenTheirItemOpenAShadeCallFPIAndAUIClassModelReactsForItsItem() {
		Ui();
		GameObject shade = Engine.BuildAsleep(() => new GameObject("fwShade", typeof(UIPage)));
		GameObject model = Engine.BuildAsleep(() => new GameObject("fwModel", typeof(UIClassModel), typeof(UIReactionScale)));
		// Tune sets the named field of a reaction and its trigger. Here the model's scale reaction
		// grows its item to (3, 3) on highlight.
		Tune(model.GetComponent<UIReactionScale>(), ReactionTrigger.Highlight, "end", new Vector2(3, 3));
		GameObject root = Asleep("fwReactions");
		GameObject page = Child(root, "fwReactPage", typeof(UIPage), typeof(UIReactionScale), typeof(UIReactionShade));
		Tune(page.GetComponent<UIReactionScale>(), ReactionTrigger.OpenClose, "begin", new Vector2(1, 0.01f));
		Tune(page.GetComponent<UIReactionShade>(), ReactionTrigger.OpenClose, "shadingPage", shade.GetComponent<UIPage>());
		GameObject button = Child(page, "fwReactButton", typeof(tk2dSprite), typeof(UIReactionColor), typeof(UIReactionSlide),
			typeof(UIReactionRotate), typeof(UIReactionFunction), typeof(UIButton));
		Tune(button.GetComponent<UIReactionColor>(), ReactionTrigger.Highlight, "end", Red);
		// Slide and Function take trigger None, yet the asserts expect the slide at (50, 0, 0) and
		// the Other call before Press by the end.
		Tune(button.GetComponent<UIReactionSlide>(), ReactionTrigger.None, "end", new Vector3(50, 0, 0));
		Tune(button.GetComponent<UIReactionRotate>(), ReactionTrigger.Select, "end", 90f);
		Tune(button.GetComponent<UIReactionFunction>(), ReactionTrigger.None, "function", "Other");
		button.GetComponent<UIButton>().function = "Press";
		GameObject classed = Child(page, "fwClassButton", typeof(UIClass), typeof(UIButton));
		classed.GetComponent<UIClass>().model = model.GetComponent<UIClassModel>();
		classed.GetComponent<UIButton>().function = "";
		page.transform.localPosition = new Vector3(0, 0, 5);
		root.SetActive(true);

		page.GetComponent<UIPage>().Open(false, false);
		// An OpenClose scale snaps the page to its begin scale (1, 0.01) at once and grows it to
		// one over the next 15 frames. The shade's copy opens under gameIstantiated at z 15, 10
		// beyond the page's z of 5.
		Assert.Equal(new Vector3(1, 0.01f, 1), page.transform.localScale);
		UIPage shadeCopy = Puppet.gameIstantiated.FindChild("fwShade(Clone)").GetComponent<UIPage>();
		Assert.True(shadeCopy.isOpen && shadeCopy.gameObject.activeSelf);
		Assert.Equal(15f, shadeCopy.transform.position.z);
		UIButton b = button.GetComponent<UIButton>();
		b.Highlight();
		b.Select();
		classed.GetComponent<UIButton>().Highlight();
		Frames(15);
		Assert.Equal(Vector3.one, page.transform.localScale);
		Assert.Equal(Red, b.GetComponent<tk2dSprite>().color);
		Assert.Equal(new Vector3(50, 0, 0), b.transform.localPosition);
		Assert.Equal(90f, b.transform.localRotation.eulerAngles.z, 3);
		// The classed button has no reaction of its own. Its model's highlight reaction reaches
		// it, giving scale (3, 3, 1). Its empty function adds no FPI call.
		Assert.Equal(new Vector3(3, 3, 1), classed.transform.localScale);
		Assert.Equal(new[] { "Other fwReactButton", "Press fwReactButton" }, fpi.calls);

		// Closing runs the scale back down. Five frames in, the page is still active and short of
		// full height. Fifteen frames in, the page and its shade are both closed and inactive.
		page.GetComponent<UIPage>().Close(false, false);
		Frames(5);
		Assert.True(page.activeSelf && page.transform.localScale.y < 1);
		Frames(10);
		Assert.False(page.activeSelf || shadeCopy.isOpen || shadeCopy.gameObject.activeSelf);
		// The item holds its own copy of the model, which is destroyed with the item; a destroyed
		// object converts to false.
		GameObject modelCopy = classed.GetComponent<UIClass>().model.gameObject;
		Object.Destroy(classed);
		Frames(2);
		Assert.False(modelCopy);
	}

	[Fact]
	public void TransitionRunsItsActionOnceCoveredThenUncovers() {
		Ui();
		GameObject root = Asleep("fwTransitions");
		GameObject go = Child(root, "fwTransition", typeof(Transition), typeof(UIReactionScale));
		Tune(go.GetComponent<UIReactionScale>(), ReactionTrigger.OpenClose, "begin", new Vector2(1, 0.01f));
		root.SetActive(true);
		int ran = 0;
		// The action waits until the transition covers: 10 frames are not enough, 20 are.
		// Afterwards the transition uncovers and deactivates itself, and the action has still run
		// only once.
		go.GetComponent<Transition>().TransitTo(() => ran++);
		Frames(10);
		Assert.Equal(0, ran);
		Frames(10);
		Assert.Equal(1, ran);
		Assert.True(go.activeSelf);
		Frames(15);
		Assert.False(go.activeSelf);
		Assert.Equal(1, ran);
	}

	[Fact]
	public void ShakerShocksAndShakesItsTransformBackToRest() {
		Shaker shaker = NewShaker();
		// A new Shaker registers itself as GameHelper's shaker.
		Assert.Same(shaker, GameHelper.instance.shaker);
		shaker.shock(0.5f, 30, 10, 10);
		Frames(5);
		Assert.NotEqual(Vector3.zero, shaker.transform.localPosition);
		Frames(35);
		// Both shock and shake end with the transform back at exactly zero, not just near it.
		Assert.Equal(Vector3.zero, shaker.transform.localPosition);
		shaker.shake(1, 5, 5);
		Frames(5);
		Assert.NotEqual(Vector3.zero, shaker.transform.localPosition);
		Frames(62);
		Assert.Equal(Vector3.zero, shaker.transform.localPosition);
	}

	[Fact]
	public void GameplayCameraFollowsItsTargetEachLateUpdateUntilToldToStop() {
		GameplayCamera follow = NewCamera();
		Transform rig = follow.transform;
		Frames(5);
		Vector3 moving = rig.position;
		Assert.NotEqual(Vector3.zero, moving);
		follow.toFollow = null;
		Frames(5);
		// With toFollow null, the camera stops moving on later LateUpdates.
		Assert.Equal(moving, rig.position);
	}

	[Fact]
	public void SurfaceControlsReadTheirControllersPressHoldAndRelease() {
		GameObject go = new GameObject("fwSurface", typeof(SurfaceController));
		go.SendMessage("OnMouseDown");
		go.SendMessage("OnMouseDrag");
		// Down and held hold in the frame of the press. The next frame clears down. Release sets
		// up and clears held. Once the object is destroyed its name leaves the lookup, and
		// GetButton throws KeyNotFoundException.
		Assert.True(SurfaceControls.GetButtonDown("fwSurface") && SurfaceControls.GetButton("fwSurface"));
		Frames(1);
		Assert.False(SurfaceControls.GetButtonDown("fwSurface"));
		go.SendMessage("OnMouseUp");
		Assert.True(SurfaceControls.GetButtonUp("fwSurface"));
		Assert.False(SurfaceControls.GetButton("fwSurface"));
		Object.Destroy(go);
		Frames(1);
		Assert.Throws<KeyNotFoundException>(() => SurfaceControls.GetButton("fwSurface"));
	}

	[Fact]
	public void PooledEffectsPlayOutAndGoBackToThePool() {
		NewShaker();
		tk2dSpriteAnimation library = Engine.BuildAsleep(() => new GameObject("fwLibrary").AddComponent<tk2dSpriteAnimation>());
		// At 60 fps and 1/60 s frames, each Update advances the once-clip one frame. time reaches
		// 6, its frameCount, on the sixth Update, which calls AnimationCompleted, so the effect is
		// pooled within 8 frames.
		library.clips.Add(new tk2dSpriteAnimationClip("pop", 60, 6, false));
		Engine.RegisterPrefab("fw/anim", () => {
			GameObject go = new GameObject("fwAnim", typeof(Puppet), typeof(PoolOnAnimComplete));
			World.Set(go.GetComponent<PoolOnAnimComplete>(), "effectAnimName", "pop");
			Child(go, "sprite", typeof(tk2dSprite), typeof(tk2dSpriteAnimator)).GetComponent<tk2dSpriteAnimator>().Library = library;
			return go;
		});
		Effect("fw/fade", typeof(PoolOnFadeAway));
		Effect("fw/smoke", typeof(FXSmoke));
		Effect("fw/explosion", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Explosion));
		Effect("fw/projectile", typeof(Rigidbody2D), typeof(CircleCollider2D), typeof(Projectile));
		GameObject anim = Puppet.instantiate("fw/anim", new Vector3(90000, 0, 0));
		GameObject fade = Puppet.instantiate("fw/fade", new Vector3(91000, 0, 0));
		GameObject smoke = Puppet.instantiate("fw/smoke", new Vector3(92000, 0, 0));
		GameObject explosion = Puppet.instantiate("fw/explosion", new Vector3(93000, 0, 0));
		GameObject projectile = Puppet.instantiate("fw/projectile", new Vector3(94000, 0, 0));
		smoke.GetComponent<FXSmoke>().blast(73);
		projectile.GetComponent<Projectile>().Shoot(new Vector2(0, 2));
		// blast sets the smoke's scale at once. Shoot carries the projectile from y 0 to 300 in
		// five frames.
		Assert.Equal(new Vector3(2.5f, 2.5f, 0), smoke.GetComponent<tk2dSprite>().scale);
		Frames(5);
		Assert.True(explosion.GetComponent<CircleCollider2D>().enabled);
		Assert.Equal(300, projectile.transform.position.y, 3);
		Frames(3);
		Assert.True(Pooled(anim));
		// The explosion's collider is on at five frames and off by eight. Smoke and explosion are
		// pooled by frame 68, the fade by frame 100 with alpha 0, and the projectile by then as
		// well.
		Assert.False(explosion.GetComponent<CircleCollider2D>().enabled);
		Frames(60);
		Assert.False(Pooled(fade));
		Assert.True(Pooled(smoke) && Pooled(explosion));
		Frames(32);
		Assert.True(Pooled(fade) && Pooled(projectile));
		Assert.Equal(0, fade.GetComponent<tk2dSprite>().color.a);
	}

	[Fact]
	public void SerializedDictionariesFindWhatWasAddedAfterBeingRebuiltFromTheirLists() {
		GameObject value = new GameObject("fwValue");
		SerializedDictionary1 one = new SerializedDictionary1();
		SerializedDictionary2 two = new SerializedDictionary2();
		SerializedDictionary3 three = new SerializedDictionary3();
		one.Add("k", value);
		two.Add("k", new List<string> { "a" });
		three.Add("k", new List<StringPair> { new StringPair("a", "b") });
		// Add fills the serialized lists. startLud rebuilds the lud lookup from them, and the
		// lookup finds each value.
		one.startLud();
		two.startLud();
		three.startLud();
		Assert.Same(value, one.lud["k"]);
		Assert.Equal(("a", "b"), (two.lud["k"].list[0], three.lud["k"].list[0].two));
	}

	[Fact]
	public void DOTimeScaleTweensATweensSpeed() {
		float x = 0;
		Tweener move = DOTween.To(() => x, v => x = v, 100, 1f).SetEase(Ease.Linear);
		// The 0.25 s scale-down spans 15 frames of 1/60 s, after which the tween stands still. At
		// full speed those frames would have reached 25, so the slowed value stays between 0 and
		// 25.
		move.DOTimeScale(0, 0.25f);
		Frames(15);
		Assert.Equal(0, move.timeScale);
		float stopped = x;
		Frames(10);
		Assert.Equal(stopped, x);
		Assert.True(stopped > 0 && stopped < 25);
	}

	[Fact]
	public void ColorUnifierStartsFromTheFirstSpriteAndColoursThemAll() {
		GameObject root = Asleep("fwUnified");
		root.AddComponent<ColorUnifier>();
		tk2dSprite red = Child(root, "red", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		tk2dSprite white = Child(root, "white", typeof(tk2dSprite)).GetComponent<tk2dSprite>();
		red.color = Red;
		root.SetActive(true);
		ColorUnifier unifier = root.GetComponent<ColorUnifier>();
		// On waking, the unifier takes the first sprite's colour, red. Setting its color then
		// tints every sprite under it.
		Assert.Equal(Red, unifier.color);
		unifier.color = Blue;
		Assert.Equal((Blue, Blue), (red.color, white.color));
	}

	/// <summary>
	/// Registers a pooled-effect factory: a Puppet, the listed components, then a sprite. Any
	/// circle collider is made a trigger.
	/// </summary>
	static void Effect(string path, params Type[] types) {
		Engine.RegisterPrefab(path, () => {
			GameObject go = new GameObject(path, typeof(Puppet));
			foreach (Type t in types) {
				go.AddComponent(t);
			}
			go.AddComponent<tk2dSprite>();
			CircleCollider2D circle = go.GetComponent<CircleCollider2D>();
			if (circle != null) {
				circle.isTrigger = true;
			}
			return go;
		});
	}

	/// <summary>
	/// A pooled object has its Puppet disabled and its parent named "Pool".
	/// </summary>
	static bool Pooled(GameObject go) {
		return !go.GetComponent<Puppet>().enabled && go.transform.parent.name == "Pool";
	}
}
