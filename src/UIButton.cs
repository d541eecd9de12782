/*
 * Button item that raises OnSelect, OnHighlight and related messages on its own object and, on
 * select, invokes a method found by name on UI.FPI with itself as the only argument. Mouse events
 * drive it; with controllers, highlighting marks it selected in its group, and otherwise selecting
 * does.
 */
using UnityEngine;
using System.Reflection;

public class UIButton : UIGrouped {

	Object fpi;
	public string function;
	protected UIControl myControl;
	protected MethodInfo method;
	
	protected override void Awake(){
		base.Awake();
		fpi = UI.FPI;
		// A name with no matching method leaves method null, so Select still sends its messages but
		// calls nothing.
		method = fpi.GetType().GetMethod(function);

	}
	
	/// <summary>
	/// A button with no group joins one named after its control.
	/// </summary>
	public virtual void SetMyControl(UIControl myControl){
		this.myControl = myControl;
		if(string.IsNullOrEmpty(group)){
			group = myControl.name;
			RegisterToGroup(group);
		}
	}

	public virtual void Select(bool instant=false){

		Inputs.SuspendThisFrame();

		// With a control set, a non-instant select is ignored while the control is not all active
		// or the button is unavailable; instant selects always go through.
		if(myControl != null){
			if(!myControl.isAllActive || !_available){
				if(!instant){return;}
			}
		}
		SendMessage("OnSelect", instant, SendMessageOptions.DontRequireReceiver);

		if(!UI.usesControllers){
			GroupSelectMe(instant);
		}

		if(method == null){return;}
		method.Invoke(fpi, new object[]{this});
			
	}
	
	RaycastHit2D[] results;
	bool highlit = false;
	internal virtual void Highlight(bool instant=false){

		if(myControl != null){
			// The highlit flag stops repeated OnMouseOver calls from re-sending OnHighlight, but
			// only when a control is set.
			if(!myControl.isAllActive || !_available || highlit){
				if(!instant){return;}
			}
		}
		SendMessage("OnHighlight", instant, SendMessageOptions.DontRequireReceiver);

		if(UI.usesControllers){
			GroupSelectMe(instant);
		}

		if(myControl != null){
			myControl._theSelectedButton = this;
		}

		highlit = true;
	}
	
	internal virtual void UnHighlight(bool instant=false){

		if(myControl != null){
			if(!myControl.isAllActive || !_available || !highlit){
				if(!instant){return;}
			}
		}
		SendMessage("OnUnHighlight", instant, SendMessageOptions.DontRequireReceiver);

		highlit = false;
	}

	protected override void UnGroupSelect(bool instant = false){
		base.UnGroupSelect(instant);
		UnSelect(instant);
		UnHighlight(instant);
	}
	
	/// <summary>
	/// Enabling resets the look instantly, whatever state was left before.
	/// </summary>
	void OnEnable(){
		UnHighlight(true);
		UnSelect(true);
	}
	
	internal virtual void UnSelect(bool instant=false){
		SendMessage("OnUnSelect", instant, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnMouseDown(){
		Select();
	}
	void OnMouseEnter(){
		Highlight();
	}
	void OnMouseOver(){
		Highlight();
	}
	void OnMouseExit(){
		UnHighlight();
	}

	bool _available = true;
	public bool available{
		set{
			if(value != _available){
				// The object is made active, and detached from an inactive parent if needed, while
				// the messages go out; then both are restored.
				bool wasActiveSelf = gameObject.activeSelf;
				if(!wasActiveSelf){
					gameObject.SetActive(true);
				}
				bool wasActiveHierarchy = gameObject.activeInHierarchy;
				Transform parent = transform.parent;
				if(!wasActiveHierarchy){
					transform.parent = null;
				}

				if(value){
					SendMessage("OnAvailable", SendMessageOptions.DontRequireReceiver);
				}else{
					SendMessage("OnUnavailable", SendMessageOptions.DontRequireReceiver);
				}

				gameObject.SetActive(wasActiveSelf);
				if(!wasActiveHierarchy){
					transform.parent = parent;
				}

				_available = value;
			}
		}
		get{
			return _available;
		}
	}
}
