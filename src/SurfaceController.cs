/*
 * Holds mouse press flags for one object and registers it in SurfaceControls under its GameObject
 * name. Unity's OnMouse callbacks set the flags, and LateUpdate clears the one-frame ones.
 */
using UnityEngine;
using System.Collections.Generic;

public class SurfaceController : MonoBehaviour
{
	internal bool justPressed,isPressed,justUnpressed;
	public static bool intercepted = false;

	void Awake()
	{
		// Dictionary.Add throws if a controller with the same name is already registered.
		SurfaceControls.controls.Add(name, this);
	}
	
	void Start () 
	{
	}

	void onMouseDown()
	{
		justPressed = true;
	}

	void onMouseDrag()
	{
		isPressed = true;
	}

	void onMouseUp()
	{
		isPressed = false;
		justUnpressed = true;
	}
	
	void OnDestroy()
	{
		SurfaceControls.controls.Remove(name);
	}
	void OnMouseDown()
	{
		justPressed = true;
	}

	void OnMouseDrag()
	{
		isPressed = true;
	}

	void OnMouseUp()
	{
		isPressed = false;
		justUnpressed = true;
	}

	
	void LateUpdate () 
	{
		justPressed = justUnpressed = false;
	}
}
