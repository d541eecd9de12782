/*
 * Reaction that opens a shading page near the item when called and closes it when uncalled.
 */
using UnityEngine;

public class UIReactionShade : UIReaction {

	public UIPage shadingPage;
	private UIPage shade;

	protected override void Awake(){
		
		interrupt = false;
		if(trigger != ReactionTrigger.HighlightUnHighlight && trigger != ReactionTrigger.SelectUnselect && trigger != ReactionTrigger.OpenClose){
			Debug.LogWarning("It is better to use a UIReactionShade with a bilateral trigger like ReactionTrigger.OpenClose, if you really want to control when to show/hide a shade layer, use a simple page that will be shown/hidden when wanted");
		}
		base.Awake();
	}



	protected override void OnCalled(bool instant){
		// The shade page is made once and reused. After opening, its z is set to the item's z plus
		// 10, keeping its x and y.
		if(shade == null){
			shade = Puppet.instantiate(shadingPage.gameObject).GetComponent<UIPage>();
		}
		shade.Open(false,false);
		Vector3 pos = shade.transform.position;
		pos.z = myItem.transform.position.z + 10;
		shade.transform.position = pos;
		reacting = false;
	}

	protected override void OnUnCalled(bool instant){
		if(shade != null){
			shade.Close(false, false);
		}
	}




}
