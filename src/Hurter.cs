/*
 * Holds the damage and knockback values that Flockie.GetHitBy reads from whatever hits it.
 */
using UnityEngine;

public class Hurter : Base {

	public float attack = 10f;
	public float expulsion = 10f;
}
