/*
 * Forwards an item's highlight, select, open, close, button and axis messages to a private clone
 * of its model, which Awake creates. Clones live under one persistent "Classes" object beneath the
 * UI root, created on first use.
 */
using UnityEngine;

public class UIClass : MonoBehaviour {

	public UIClassModel model;

	private static Transform _classParent;
	public static Transform classParent{
		get{
			if(_classParent == null){
				// Kept across scene loads like the UI root.
				_classParent = new GameObject().transform;
				_classParent.name = "Classes";
				_classParent.parent = UI.instance.transform;
				DontDestroyOnLoad(_classParent.gameObject);
			}
			return _classParent;
		}
	}

	void Awake(){
		if(model == null){
			Debug.LogWarning(name + " has no model");
		}else{
			GetModel();
		}
	}

	void OnDestroy(){
		// The private model copy goes with its item.
		if(model != null)
			Destroy(model.gameObject);
	}

	/// <summary>
	/// The field is switched from the prefab to the clone, and setting target hands this item to
	/// the clone's reaction and control components.
	/// </summary>
	void GetModel(){
		GameObject m = Instantiate(model.gameObject);
		m.transform.parent = classParent;
		model = m.GetComponent<UIClassModel>();
		model.target = gameObject;
	}

	void OnHighlight(bool instant){
		model.SendMessage("OnHighlight", instant, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnUnHighlight(bool instant){
		model.SendMessage("OnUnHighlight", instant, SendMessageOptions.DontRequireReceiver);
	}

	void OnSelect(bool instant){
		model.SendMessage("OnSelect", instant, SendMessageOptions.DontRequireReceiver);
	}
	
	void OnUnSelect(bool instant){
		model.SendMessage("OnUnSelect", instant, SendMessageOptions.DontRequireReceiver);
	}

	void OnOpen(bool instant){
		model.SendMessage("OnOpen", instant, SendMessageOptions.DontRequireReceiver);
	}

	void OnClose(bool instant){
		model.SendMessage("OnClose", instant, SendMessageOptions.DontRequireReceiver);
	}

	void OnButton(ButtonInfo info) {
		model.SendMessage("OnButton", info, SendMessageOptions.DontRequireReceiver);
	}

	void OnAxis(AxisInfo info) {
		model.SendMessage("OnAxis", info, SendMessageOptions.DontRequireReceiver);
	}
}
