/*
 * Shakes its object through DOTween tweens, run by the parent Puppet under the names punch and
 * shake. shock punches the stronger axis while shaking the other, then returns to the local
 * origin. shake jitters both axes for a set time, or until stopShake. Awake starts the session
 * when needed and registers with GameHelper, which relies on SessionInitialize having created the
 * GameHelper instance.
 */
using UnityEngine;
using DG.Tweening;

public class Shaker : MonoBehaviour
{

	Puppet pup;
	Sequence shakeSequence, secondShakeSequence, shakeSequence2, secondShakeSequence2;
	
	public float intensityX, intensityY;
	public int vibrationsPerSecond;
	
	public float randomness;
	Transform tr;
	int lastPriority = -100;
	
	void Awake() 
	{
		GameMaster.SessionInitialize();
		GameHelper.instance.shaker = this;
		pup = GetComponentInParent<Puppet>();
		tr = transform;
	}
	
	void OnDisable()
	{
		// Finished sequences are killed and cleared; unfinished ones are paused so that OnEnable
		// can play them again.
		if (shakeSequence != null)
		{			
			if (shakeSequence.IsComplete()) 
			{
				shakeSequence.Kill(); shakeSequence = null;
			}
			else 
			{
				shakeSequence.Pause();
			}
		}
		if (shakeSequence2 != null)
		{
			if (shakeSequence2.IsComplete()) 
			{
				shakeSequence2.Kill(); shakeSequence2 = null;
			}
			else 
			{
				shakeSequence2.Pause();
			}
		}
		if (secondShakeSequence != null)
		{
			if (secondShakeSequence.IsComplete()) 
			{
				secondShakeSequence.Kill(); secondShakeSequence = null;
			}
			else 
			{
				secondShakeSequence.Pause();
			}
		}
		if (secondShakeSequence2 != null)
		{
			if (secondShakeSequence2.IsComplete()) 
			{
				secondShakeSequence2.Kill(); secondShakeSequence2 = null;
			}
			else 
			{
				secondShakeSequence2.Pause();
			}
		}
	}
	
	void OnEnable()
	{
		if (shakeSequence != null)
			shakeSequence.Play();
		if (shakeSequence2 != null)
			shakeSequence2.Play();
		if (secondShakeSequence != null)
			secondShakeSequence.Play();
		if (secondShakeSequence2 != null)
			secondShakeSequence2.Play();
	}
	
	public void shock(float time = 0.5f, float punchX = 20, float punchY = 20, int vibrato = 10)
	{
		Tweener struck;
		Tweener shakeAfter;
		// The larger absolute value picks the punched axis and ties go to y; e.g. punchX 30 and
		// punchY 10 punch x by 30 and shake y by 10.
		if (Mathf.Abs(punchX) > Mathf.Abs(punchY))
		{
			 struck = DOTween.Punch(() => transform.localPosition, setTransformX, new Vector3(punchX, 0, 0), time, vibrato, 1f);
			 // Ends 0.02 s before the punch, with vibrato scaled by 0.75 to 1.25 and truncated,
			 // e.g. 10 becomes 7 to 12.
			 shakeAfter = DOTween.Shake(() => transform.localPosition, setTransformY , time-0.02f, Mathf.Abs(punchY), (int)(vibrato * Random.Range(0.75f, 1.25f)), 90f, true);
		}
		else
		{
			struck = DOTween.Punch(() => transform.localPosition, setTransformY, new Vector3(0, punchY, 0), time, vibrato, 1f);
			shakeAfter = DOTween.Shake(() => transform.localPosition, setTransformX, time-0.02f, Mathf.Abs(punchX), (int)(vibrato * Random.Range(0.75f, 1.25f)), 90f, true);
		}
		
		// Only the punch triggers the return, since it is the tween that finishes last.
		struck.OnComplete(ComebackTo0);
		pup.Tween("punch", struck, shakeAfter);
	}
	
	/// <summary>
	/// Each setter copies a single axis and keeps the rest of localPosition, so the punch and the
	/// shake can run together without overwriting each other.
	/// </summary>
	void setTransformY(Vector3 newValue)
	{
		Vector3 curPos = transform.localPosition;
		curPos.y = newValue.y;
		transform.localPosition = curPos;
	}
	
	void setTransformX(Vector3 newValue)
	{
		Vector3 curPos = transform.localPosition;
		curPos.x = newValue.x;
		transform.localPosition = curPos;
	}
	
	void ComebackTo0()
	{
		pup.CancelTween("shake");
		// The return to zero takes 0.1 s under the punch name.
		pup.Tween("punch", transform.DOLocalMove(new Vector3(0, 0), 0.1f, false));
	}
	
	public void shake(int time = -1, float intensityX = 5, float intensityY = 5, int vibrato = 12, float randomness = 90f)
	{
		Tweener shakeTween;
		// A time of -1 means a 100000-second shake, which in practice ends with stopShake.
		if (time == -1)
		{
			shakeTween = transform.DOShakePosition(100000, new Vector3(intensityX, intensityY), vibrato, randomness);
		}
		else
		{
			shakeTween = transform.DOShakePosition(time, new Vector3(intensityX, intensityY), vibrato, randomness);
		}
		shakeTween.OnComplete(ComebackTo0);
		// ComebackTo0 also runs when the tween is killed, so a stopped shake still returns to the
		// origin.
		shakeTween.OnKill(ComebackTo0);
		pup.Tween("shake",shakeTween);
	}
	
	public void stopShake()
	{
		pup.CancelTween("shake");
	}
	
}
