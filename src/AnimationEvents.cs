/*
 * Two components that pool their object: one when the named sprite animation ends, the other once
 * its sprite has faded to transparent.
 */
using UnityEngine;
using DG.Tweening;

public class PoolOnAnimComplete : Base
{
	[SerializeField] string effectAnimName;
	void OnInstantiate() {
		anim.Play(effectAnimName);
		anim.AnimationCompleted = poolMe;
	}
	
	
	public void poolMe(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		pup.Pool();
	}
}

public class PoolOnFadeAway : Base
{
	void OnInstantiate() {
		// The fade waits 0.6 s and then runs 1.05 s, so the object is pooled about 1.65 s after
		// instantiation.
		pup.Tween("animExplode",
  			DOTween.To(() => spr.color, x => spr.color = x ,new Color(1f, 1f, 1f, 0f), 1.05f)
		 	.SetEase(Ease.InCubic).SetDelay(0.6f).OnComplete(pup.Pool)
		);
	}
}
