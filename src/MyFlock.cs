/*
 * Runs the player-controlled flock. Pressing the left mouse button sends it to the clicked world
 * point, and releasing stops it. The camera follows it. DelayedStart later refreshes the HUD
 * percentage and adds 2 to each member's accel. Die stops music and camera, then shows the
 * game-over page after a delay of 15.
 */
using UnityEngine;
using PupetMaster;
using DG.Tweening;

public class MyFlock : Flock {

	Camera cam;

	public int numMax = 100;
	public static MyFlock instance;

	protected override void Start ()
	{
		isMyFlock = true;
		base.Start ();
		instance = this;
		#region cmOnMouse
				pup.RegisterControl (InputPhase.MouseDown, ControllerButton.Mouse0, OnMouse, "onMouseButton");
				pup.RegisterControl (InputPhase.MouseUp, ControllerButton.Mouse0, OnMouseRelease, "onMouseButtonRelease");
		#endregion

		cam = GameHelper.instance.cam;
		Cameraman.instance.Follow (transform);
		// The delay lets Flockies, which register in their own Start, join flockies before they
		// are counted.
		pup.WaitToDo (DelayedStart, 1);
	}

	void DelayedStart() {
		FPI.inst.UpdatePercent ();

		if (isMyFlock) {
			int i = flockies.Count;

			while (i-->0) {
				flockies [i].accel += 2;
			}
		}

	}

	void OnMouseRelease () {
		StopMoving ();
	}

	protected override void Die ()
	{
		AudioController.StopMusic ();
		Cameraman.instance.Follow (null);
		PuppetMaster.WaitToDo (FPI.inst.FinishGame, 15);
		// Pausing the Puppet stops this flock's own updates and mouse control.
		pup.Pause ();
	}


	void OnMouse()  {
		Vector3 mousePos = Input.mousePosition;
		// The z value sets how far from the camera the screen point is projected into the world.
		mousePos.z = 3000;
		Vector2 finalMousePos = cam.ScreenToWorldPoint (mousePos);
		GoToTarget (finalMousePos);
	}

}
