/*
 * Holds the single instance that links game-session events to UI pages. Awake publishes the
 * instance, initializes Master, shows the title when not in game, and subscribes page open/close
 * handlers to Master.caller events. The methods taking a UIItem act as button handlers. Session
 * changes go through TransitTo, so the Transition page wraps each GameMaster call. UpdatePercent
 * turns the player flock's size into the HUD bar width.
 */
using UnityEngine;
using PupetMaster;

public class FPI : MonoBehaviour {

	/// <summary>
	/// Flockie and MyFlock reach this through FPI.inst; it stays null until this Awake runs.
	/// </summary>
	public static FPI inst;

	Caller caller = new Caller();
	Camera cam;

	void Awake () {
		inst = this;
		Master.MandatoryInitialize ();

		// Outside a game, this starts the title music and opens the title behind a transition,
		// then sets the state to Title.
		if (!Master.ingame) {
			GotoTitleScreen ();
			PuppetMaster.gameState = GameState.Title;
		}
	
		Master.caller.Listen ("PauseGame", OnPauseGame);
		Master.caller.Listen ("ResumeGame", OnResumeGame);
		Master.caller.Listen ("endGameplay", OnEndGameplay);
		Master.caller.Listen ("BeginSession", OnBeginGameplay);

			// This is the UI camera; FollowCursor uses it to place the clickToMove page at the
			// mouse.
			cam = UI.instance.GetComponentInChildren<Camera> ();

			// Under the key "escape" in the Default state, Escape quits the application.
			PuppetMaster.SetUpdate (CheckEscape, "escape", GameState.Default);

	}

	void CheckEscape() {
		if (Input.GetKey (KeyCode.Escape))
			Application.Quit ();
	}

	void OnBeginGameplay () {
		UI.GetPage ("Title").Close (true);
		UI.GetPage ("Die").Close (true);

		UI.GetPage ("hud").Open ();
		UI.GetPage ("clickToMove").Open ();

		AudioController.PlayMusic ("Dungeon");
	}

	public void BeginClick (UIItem itm) {
		// FollowCursor is registered in LateUpdate under the key "cursor". The direct call places
		// the page at once, before the first scheduled run.
		PuppetMaster.SetUpdate (FollowCursor, "cursor", GameState.Paused, 0, UpdatePhase.LateUpdate);
		FollowCursor ();
	}

	void FollowCursor() {
		UI.GetPage ("clickToMove").transform.position = cam.ScreenToWorldPoint (Input.mousePosition);
	}

	public void CloseClick (UIItem itm)
	{
		UI.GetPage ("clickToMove").Close ();
	}

	public void TransitTo(System.Action act) {
		UI.Get<Transition> ("Transition").TransitTo (act);
	}

	void OnEndGameplay ()
	{
		UI.GetPage ("hud").Close ();
	}

	public void GotoTitleScreen(UIItem itm = null) {
		AudioController.PlayMusic ("Vanquished");
		TransitTo (delegate() {
			UI.GetPage ("Title").Open ();
		});
	}

	/// <summary>
	/// Unlike GotoTitleScreen, this leaves the music unchanged, closes the Die page and ends the
	/// session, all inside the transition callback.
	/// </summary>
	public void GotoTitleScreenFromGame(UIItem itm = null) {
		TransitTo (delegate() {
			Debug.Log("onono");
			UI.GetPage ("Die").Close (true);
			UI.GetPage ("Title").Open ();
			GameMaster.EndSession ();
		});
	}

	public void PlayGame (UIItem itm = null) {
		TransitTo (GameMaster.BeginSession);
	}

	public void CallPause (UIItem itm) {
		GameMaster.Pause ();
	}

	public void ResumeGame (UIItem itm) {
		GameMaster.Resume ();
	}

	void OnPauseGame ()
	{
		UI.GetPage ("sc_pause").Open ();
	}

	void OnResumeGame ()
	{
		UI.GetPage ("sc_pause").Close ();
	}

	public void RestartGame (UIItem itm) {
		TransitTo (GameMaster.Restart);
	}

	public void EndGame (UIItem itm = null) {
		GameMaster.EndSession ();
	}

	public void TitleScreenStart (UIItem itm) {
		PlayGame ();

	}

	public void onTitleScreen2 (UIItem itm) {


		// The debrief page opens only after a WaitToDo delay of 30, not immediately.
		PuppetMaster.WaitToDo (delegate {
			UI.GetPage("sc_debrief").Open();
		}, 30);
	}

	public void CloseMe (UIItem itm)
	{
		// This closes whichever UIPage contains the clicked item, so one handler serves the close
		// button of any page.
		UI.GetParent<UIPage> (itm.gameObject).Close ();
	}

	public void FinishGame() {
		// MyFlock.Die schedules this method: it plays game-over music, shows the Die page and
		// hides the HUD.
		AudioController.PlayMusic ("GameOver");

		UI.GetPage("Die").Open();
		UI.GetPage("hud").Close();
	}

	public void ShowRightClick() {
		UI.GetPage ("RightClickToNecromance").Open ();
	}


	public void Necromance (UIItem itm) {
		UI.GetPage ("RightClickToNecromance").Close ();
		// The static Flock.Necromance does the summoning; the sound and a camera shake follow.
		Flock.Necromance();
		AudioController.Play ("summon");
		GameHelper.instance.shaker.shock (1.0f, 40f, 40f, 10);
	}

	public void UpdatePercent() {
		// The cast comes before the division to avoid integer truncation. For example, 25 flockies
		// with numMax 100 gives 0.25, so clipTopRight clips the HUD bar to a quarter.
		float perc = (float)MyFlock.instance.flockies.Count / MyFlock.instance.numMax;
		UI.GetPage ("hud").Open ();
		UI.GetPage ("hud").GetComponentInChildren<tk2dClippedSprite> ().clipTopRight = new Vector2 (perc, 1);
	}
}
