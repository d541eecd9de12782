/*
 * Plays a one-shot smoke puff: it sizes the sprite from the given scale, shakes the screen, then
 * grows, turns a quarter turn and fades over 0.8 s before pooling itself.
 */
using UnityEngine;
using DG.Tweening;

public class FXSmoke : Base
{ 
    public void blast(float scale)
    {
	transform.localScale=new Vector3(1,1,1);
	// Example: an input of 51 gives 1.5, and 73 gives 2.5.
	scale=1.5f+(scale-51)/22;
	spr.scale = new Vector3 (scale, scale);
	spr.color = Color.white;
	GameHelper.instance.shaker.shock (0.1f, 30,30, 13);
	pup.Tween("disappear",transform.DOScale (2, 0.8f).SetEase (Ease.OutCirc).OnComplete(pup.Pool),
			transform.DORotate(transform.rotation.eulerAngles+new Vector3(0,0,90),0.8f).SetEase(Ease.OutCirc),
		 DOTween.To(()=>spr.color, x=>spr.color=x, new Color(1,1,1,0),0.8f).SetEase(Ease.OutExpo)
		   );
    }
}
