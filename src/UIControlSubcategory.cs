/*
 * A button that groups child buttons. When highlighted, it limits its control's navigation to
 * those children and highlights defaultHighlighted.
 */
using UnityEngine;
using System;

public class UIControlSubcategory : UIButton {
	public UIButton defaultHighlighted;
	private UIButton[] myButtons;

	protected override void Awake(){
		// The null check lets SetMyControl run this setup early while still running it only once.
		if(myButtons != null)
			return;
		base.Awake();
		myButtons = System.Array.FindAll(GetComponentsInChildren<UIButton>(),x=>x!=this);
		int l = myButtons.Length;
		while(l-->0){
			UIGrouped btn = myButtons[l];
			// Children without a group, or grouped under this object's name, join this
			// subcategory's group instead.
			if(btn.group == name || string.IsNullOrEmpty(btn.group))
				btn.RegisterToGroup(group);
		}
	}

	public override void SetMyControl(UIControl myControl){
		if(myButtons == null)
			Awake();
		base.SetMyControl(myControl);
		int l = myButtons.Length;
		while(l-->0)
			myButtons[l].SetMyControl(myControl);
	}

	internal override void Highlight(bool instant = false){
		myControl.SetNewSetOfButtons(myButtons);
		defaultHighlighted.Highlight(false);
	}

	internal override void UnHighlight(bool instant = false){
	}
}
