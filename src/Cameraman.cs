/*
 * Sets up the scene camera when it wakes. Once given a transform, it moves the camera every late
 * update to sit 500 units below that target, clamped to a fixed rectangle. Passing null removes
 * the follow callback.
 */
using UnityEngine;
using DG.Tweening;

public class Cameraman : Base
{
				public static Cameraman instance;
				Transform toFollow;
    void Awake()
    {
	instance = this;
	GameMaster.SessionInitialize();
	GameHelper.instance.cam=GetComponent<Camera> ();
	GameHelper.instance.cam.transparencySortMode = TransparencySortMode.Orthographic;
    }
    internal void Follow(Transform toFollow)
    {
	if (toFollow == null) {
	    this.toFollow = null;
	    GetComponentInParent<Puppet>().SetUpdate (null, "mainUpdate", UpdatePhase.LateUpdate, 10000);
	} else {
		this.toFollow = toFollow;
		GetComponentInParent<Puppet> ().SetUpdate (followUpdate, "mainUpdate", UpdatePhase.LateUpdate, 10000);
	}
    }
    void followUpdate()
    {
	// Example: a target at (2500, 0) gives (2500, -500), and the clamp turns that into (2000,
	// -500).
	Vector2 finalPos = toFollow.position+new Vector3(0,-500,0);
	finalPos.x=Mathf.Clamp (finalPos.x,-2000,2000);
	finalPos.y=Mathf.Clamp (finalPos.y,-2450,950);
	transform.localPosition=finalPos;
    }
    void OnCollisionStay2D(Collision2D coll) {
	Debug.Log("collo");
    }
}
