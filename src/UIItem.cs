/*
 * Registers items with UI for their lifetime and, on destroy, removes the enclosing UIPack once at
 * most one child remains.
 */
using UnityEngine;

public class UIItem : MonoBehaviour {
	
	protected virtual void Awake () {
		UI.AddItem(this);
	}
	
	protected virtual void OnDestroy(){
		UI.RemoveItem(this);
		UIPack p = GetComponent<UIPack>();
		if(p == null)
			p = GetComponentInParent<UIPack>();
		if(p && p.transform.childCount <= 1){
			Destroy(p.gameObject);
		}
	}
	
}
