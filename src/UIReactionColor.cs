/*
 * Reaction that snaps the item's unified color to begin, then tweens it to end.
 */
using UnityEngine;
using DG.Tweening;

public class UIReactionColor : UIReaction {

	public float time;
	public Color begin = Color.black;
	public Color end = Color.black;
	public Ease easing = Ease.Linear;
	private ColorUnifier unifier;

	public override void SetMyItem(GameObject obj){
		base.SetMyItem(obj);
		unifier = obj.GetComponent<ColorUnifier>();
		if(unifier == null){
			unifier = obj.AddComponent<ColorUnifier>();
		}
		// Black means unset, so it is replaced by the current color; black itself cannot be
		// chosen.
		if(begin == Color.black){
			begin = unifier.color;
		}
		if(end == Color.black){
			end = unifier.color;
		}
	}

	protected override void OnCalled(bool instant){
		unifier.color = begin;
		tween = DOTween.To(()=>unifier.color, x=>unifier.color = x, end, time).SetEase(easing);
	}



}
