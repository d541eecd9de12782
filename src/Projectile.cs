/*
 * Flies in a straight line and damages each enemy flockie it touches once. Shoot sets 60 units of
 * movement per update, and each update also shrinks it by 0.01. Each hit shrinks it by 0.08 and
 * knocks the target out of its fight. It returns to the pool once its x scale drops below 0.3.
 */
using UnityEngine;
using System.Collections.Generic;
using PupetMaster;
using UnityEngine.Assertions.Comparers;

public class Projectile : Hurter {

	public Flockie master;
	Vector3 speeds;
	List<Flockie> damaged = new List<Flockie>();

	Vector3 scl;

	void Awake () {
		scl = transform.localScale;
	}

	void OnInstantiate() {
		// This resets the per-use state, because pooled projectiles are reused.
		damaged.Clear ();
		pup.enabled = true;
		transform.localScale = scl;
	}

	void OnTriggerEnter2D(Collider2D otherCol) {
		if (otherCol.attachedRigidbody != null) {
			Flockie f = otherCol.attachedRigidbody.GetComponent<Base> () as Flockie;
			// Only targets on the opposite side from the master's flock are hit, and each only
			// once per flight.
			if (f && f.colIdentity == "flockie" && !damaged.Contains (f)
			    && f.myFlock.isMyFlock != master.myFlock.isMyFlock) {

				damaged.Add (f);
				f.GetHitBy (this);
				f.Propelled ();

				// Starting from scale 1, nine hits reach 0.28 and pool it, even without the
				// shrinking in update.
				transform.localScale = new Vector3 (transform.localScale.x - .08f, transform.localScale.y - .08f, 1);
				if (transform.localScale.x < .3f) {
					pup.Pool ();
				}
			}
		}
	}

	internal void Shoot (Vector2 dir) {
		speeds = dir.normalized * 60;
		transform.localScale = scl;
		pup.SetUpdate (update, "mainUpdate");
	}

	void update() {
		transform.position += speeds;

		transform.localScale = new Vector3 (transform.localScale.x - .01f, transform.localScale.y - .01f, 1);
		// From scale 1 with no hits, this takes about 70 updates.
		if (transform.localScale.x < .3f) {
			pup.Pool ();
		}
	}
}
