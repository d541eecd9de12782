/*
 * Reaction that sets the item's scale to begin and tweens it to end.
 */
using UnityEngine;
using DG.Tweening;


public class UIReactionScale : UIReaction {

	public Vector2 begin = new Vector2(0,0);
	public Vector2 end = new Vector2(0,0);
	public float time = 0.2f;
	public Ease easing = Ease.Linear;
	private Vector3 initScale;

	public override void SetMyItem(GameObject obj){
		base.SetMyItem(obj);
		initScale = myItem.transform.localScale;
	}

	protected override void OnCalled(bool instant){

		Vector3 beginValue = begin;
		Vector3 endValue = end;

		// A zero component means the scale saved in SetMyItem, and z is always 1; begin (0, 2)
		// with a saved scale of (1.5, 1) starts at (1.5, 2, 1).
		if(beginValue.x == 0){beginValue.x = initScale.x;}
		if(beginValue.y == 0){beginValue.y = initScale.y;}
		if(endValue.x == 0){endValue.x = initScale.x;}
		if(endValue.y == 0){endValue.y = initScale.y;}
		beginValue.z = 1;
		endValue.z = 1;

		myItem.transform.localScale = beginValue;
		tween = myItem.transform.DOScale(endValue,time).SetEase(easing);
	}
}
