/*
 * Reaction that calls a method found by name on UI.FPI.
 */
using UnityEngine;
using System.Reflection;

public class UIReactionFunction : UIReaction {

	public string function;
	Object fpi;
	MethodInfo method;
	UIItem item;


	protected override void Awake(){
		
		interrupt = false;
		fpi = UI.FPI;
		method = fpi.GetType().GetMethod(function);
		base.Awake();
	}

	public override void SetMyItem(GameObject obj){
		base.SetMyItem(obj);
		item = obj.GetComponent<UIItem>();
	}


	protected override void OnCalled(bool instant){
		if(method == null){return;}
		// The item is passed as the only argument when the object has a UIItem; otherwise the
		// method is called with no arguments.
		if(item != null){
			method.Invoke(fpi, new object[]{item});
		}else{
			method.Invoke(fpi, null);
		}
	}




}
