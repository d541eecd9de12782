/*
 * Pairs an Id string with a GameObject, and has one shared static instance.
 */
using UnityEngine;

public class UniqueIdentifier {
	public string Id;

	public GameObject gameObject;

	public static UniqueIdentifier identifier;
}
