/*
 * Bobs the child "ui_tuto_clicktonecro" 30 units up and back down in an endless tween loop,
 * restarting from its saved rest position on each OnInstantiate.
 */
using UnityEngine;
using DG.Tweening;
using PupetMaster;

public class NecromanceMe : Base {

	Transform tr;

	void Awake () {
		tr = transform.FindChild ("ui_tuto_clicktonecro");
		// The rest position is saved once, so every reuse starts the bob from the same place.
		initPos = tr.transform.localPosition;
		
	}

	Vector3 initPos;
	void OnInstantiate ()
	{
		tr.localPosition = initPos;
		goUp ();
	}

	void goUp ()
	{
		pup.Tween ("jump", tr.DOLocalMove (initPos + new Vector3(0, 30, 0), .3f).SetDelay(.3f).SetEase(Ease.OutBack).OnComplete(GoDown));
	}
		
	void GoDown ()
	{
		pup.Tween ("jump", tr.DOLocalMove (initPos, .3f).SetEase(Ease.OutBounce).OnComplete(goUp));
	}

}
