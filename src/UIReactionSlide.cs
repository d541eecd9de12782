/*
 * Reaction that sets the item's local position to begin and tweens it to end.
 */
using UnityEngine;
using DG.Tweening;


public class UIReactionSlide : UIReaction {

	public Vector3 begin = new Vector3(0,0,0);
	public Vector3 end = new Vector3(0,0,0);
	public float time = 0.2f;
	public Ease easing = Ease.Linear;
	private Vector3 initPos;

	public override void SetMyItem(GameObject obj){
		base.SetMyItem(obj);
		initPos = myItem.transform.localPosition;
	}

	protected override void OnCalled(bool instant){

		Vector3 beginValue = begin;
		Vector3 endValue = end;

		// Zero components fall back to the position saved in SetMyItem; end (3, 0, 0) with a saved
		// position of (1, 2, 5) tweens to (3, 2, 5).
		if(begin.z == 0){beginValue.z = initPos.z;}
		if(end.z == 0){endValue.z = initPos.z;}

		if(beginValue.x == 0){beginValue.x = initPos.x;}
		if(beginValue.y == 0){beginValue.y = initPos.y;}
		if(endValue.x == 0){endValue.x = initPos.x;}
		if(endValue.y == 0){endValue.y = initPos.y;}

		myItem.transform.localPosition = beginValue;
		tween = myItem.transform.DOLocalMove(endValue, time).SetEase(easing);
	}
}
