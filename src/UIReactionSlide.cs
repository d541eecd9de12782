using UnityEngine;
using DG.Tweening;


/// <summary>
/// Moves the item from begin to end in local space. A zero component means "use the position it had
/// when attached".
/// </summary>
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

		Vector3 voie = begin;
		Vector3 voue = end;

		// Z is checked on begin and end directly, while X and Y are checked on the copies. Both
		// give the same result here.
		if(begin.z == 0){voie.z = initPos.z;}
		if(end.z == 0){voue.z = initPos.z;}

		// Exact local 0 can't be a target. For example, begin (0, 5, 0) from an initial position
		// of (2, 1, 3) starts at (2, 5, 3).
		if(voie.x == 0){voie.x = initPos.x;}
		if(voie.y == 0){voie.y = initPos.y;}
		if(voue.x == 0){voue.x = initPos.x;}
		if(voue.y == 0){voue.y = initPos.y;}

		myItem.transform.localPosition = voie;
		tween = myItem.transform.DOLocalMove(voue, time).SetEase(easing);
	}
}
