/*
 * Turns repeated controller button presses into a call on the UI.FPI object. Awake finds a public
 * method named by function through reflection. OnEnable registers every listed button for every
 * player switched on in the sibling UIControl. Each press passes this GameObject's UIItem to that
 * method, but only while the control accepts input.
 */
using UnityEngine;
using System;
using System.Reflection;
using System.Collections.Generic;

public class ButtonInfo{
	/// <summary>
	/// A single shared instance is overwritten on every Get, so references kept from earlier calls
	/// see the newest values.
	/// </summary>
	private static ButtonInfo instance;
	public int player;
	public ControllerButton button;
	public static ButtonInfo Get(ControllerButton button, int player){
		if(instance == null)
			instance = new ButtonInfo();
		instance.button = button;
		instance.player = player;
		return instance;
	}
}

public class AxisInfo{
	private static AxisInfo instance;
	public int player;
	public Vector2 value;
	public static AxisInfo Get(Vector2 value, int player){
		if(instance == null)
			instance = new AxisInfo();
		instance.value = value;
		instance.player = player;
		return instance;
	}
}

public class UIControlReaction : MonoBehaviour {
	protected UIItem myItem;
	[SerializeField]
	private ControllerButton[] buttons;
	[HideInInspector]
	public string function;
	private MethodInfo method;
	private UnityEngine.Object fpi;
	private UIControl controls;
	private List<Action> unregisters = new List<Action>();
	void Awake(){
		fpi = UI.FPI;
		method = fpi.GetType().GetMethod(function);
		controls = GetComponent<UIControl>();
		SetMyItem(gameObject);
	}
	internal void SetMyItem(GameObject value){
		myItem = value.GetComponent<UIItem>();
	}
	void OnEnable(){
		unregisters = new List<Action>();
		int bl = buttons.Length;
		while(bl-->0){
			int l = controls.controlSwitch.Length;
			while(l-->0){
				if(controls.controlSwitch[l]){
					// Copies made per iteration so that each unregister lambda removes exactly the
					// pairing it registered.
					int buttonIndex = bl;
					int switchIndex = l;
					Inputs.RegisterControl(InputPhase.ButtonRepeat, buttons[buttonIndex], switchIndex+1, OnInput);
					unregisters.Add(()=>Inputs.UnRegisterControl(InputPhase.ButtonRepeat, buttons[buttonIndex], switchIndex+1, OnInput));
				}
			}
		}
	}

	public void RefreshControls(){
		OnDisable();
		OnEnable();
	}

	void OnDisable(){
		int l = unregisters.Count;
		while(l-->0)
			unregisters[l]();
		unregisters = new List<Action>();
	}

	void OnInput(){
		if(controls.isAllActive){
			method.Invoke(fpi, new object[]{
				myItem,
			});
			
		}
	}
}
