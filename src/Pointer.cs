/*
 * Declares a MonoBehaviour holding a Camera field and an empty Start.
 */
using UnityEngine;

public class Pointer : MonoBehaviour {

	Camera cam;
	void Start () {
	
	}
}
