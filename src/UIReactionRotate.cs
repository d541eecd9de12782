/*
 * Reaction that sets the item's z rotation to begin degrees, then tweens its local rotation to end
 * over time.
 */
using UnityEngine;
using DG.Tweening;


public class UIReactionRotate : UIReaction {

	public float begin;
	public float end;
	public float time = 0.2f;
	public Ease easing = Ease.Linear;

	protected override void OnCalled(bool instant){
		myItem.transform.localRotation = Quaternion.Euler(0,0,begin);
		tween = myItem.transform.DOLocalRotate(new Vector3(0,0,end),time).SetEase(easing);
	}
}
