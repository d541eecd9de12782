/*
 * Moves the camera in LateUpdate so that a followed transform stays at a chosen screen position.
 * That position is given in originalResolution units and scaled to the real screen. Setting
 * toFollow or followX (which overrides only x) starts the elastic mode, updateNotYetLocked, whose
 * speed changes are limited. forceLock switches to update, which closes a fixed share of the
 * screen offset each frame. Both modes detach themselves once toFollow is null, and both clamp the
 * camera's y.
 */
using UnityEngine;
using DG.Tweening;

public class GameplayCamera : MonoBehaviour 
{
	
	Vector2 currentResolution;
	public Vector2 originalResolution = new Vector2(1920, 1080);
	/// <summary>
	/// Real screen size divided by originalResolution on each axis, e.g. 1280x720 gives about
	/// (0.667, 0.667).
	/// </summary>
	Vector2 diffRatio;
	/// <summary>
	/// tk2d screen extents minus originalResolution, used to shift the y limits.
	/// </summary>
	Vector2 diffResolution;
	
	[SerializeField] Transform _toFollow;
	public Transform toFollow 
	{
		get { return _toFollow; }
		set 
		{
			// Reacts only to a change: null detaches the update, and any other value restarts
			// following.
			if (value != _toFollow)
			{
				_toFollow = value;
				if (toFollow != null) 
				{
					beginToFollow();
				}
				else 
				{
					pup.SetUpdate(null,"update");
				}
			}
		}
	}
	
	[SerializeField] Camera cam;
	
	public Vector2 wantedPositionTransformed;
	public Vector2 _wantedPos;
	public Vector2 wantedPosition 
	{
		get	
		{ 
			return _wantedPos;
		}
		set 
		{
			_wantedPos = value;
			// diffRatio is computed on first use, because the default zero ratio would collapse
			// every wanted position to the origin.
			if (diffRatio == default(Vector2))
			{
				checkCurrentResolution();
			}
			wantedPositionTransformed = new Vector2(_wantedPos.x * diffRatio.x, _wantedPos.y * diffRatio.y); 
			
		}
	}
	Puppet pup;
	
	public float switchElast;
	public float switchAccel;
	public float switchMaxSpeed;
	
	public float easeOut;
	public float easeIn;
	
	Vector3 minAllowedSpeedsAtTheMoment;
	Vector3 maxAllowedSpeedsAtTheMoment;
	Vector3 posSpds;
	
	public Rect focusRect;
	public Rect folBoundsRect;
	
	static float _supposedLastStaticPosition;
	static float _supposedXPosition = 0;
	public static float supposedXPosition
	{
		get { return _supposedXPosition; }
		set 
		{
			_supposedXPosition = value;
			_supposedLastStaticPosition = _supposedXPosition;
		}
	}
	
	Transform _followX;
	public Transform followX
	{
		get { return _followX; }
		set
		{
			_followX = value;
			if (toFollow != null)
			{
				beginToFollow();
			}
		}
	}
	
	void Awake()
	{
		cam = GetComponentInChildren<Camera>();
		// Reassigning through the setter fills wantedPositionTransformed from the serialized
		// value. cam must be set first, since the setter may read its tk2dCamera.
		wantedPosition = wantedPosition;
		pup = GetComponent<Puppet>();
		if(toFollow != null)
		{
			beginToFollow();
		}
		_supposedLastStaticPosition = _supposedXPosition = transform.position.x;
		
		//temporarily until proper art is done
		Rect camRect = cam.GetComponent<tk2dCamera>().ScreenExtents;
		// Zoom changes by 0.15 for every 240 px of extent height away from 1080, e.g. 1320 gives
		// 1.15 and 840 gives 0.85.
		cam.GetComponent<tk2dCamera>().ZoomFactor = 1f + ((camRect.height - 1080f) / 240f) * 0.15f;
	}
	
	/// <summary>
	/// Takes the target's current screen distance from the wanted position as the starting
	/// allowance. It then opens a window of ±switchAccel around the last stored speed.
	/// </summary>
	void beginToFollow()
	{
		
		pup.SetUpdate(updateNotYetLocked, "update", UpdatePhase.LateUpdate);
		Vector2 lFollowedPos = _toFollow.transform.position;
		if (followX != null)
		{
			lFollowedPos.x = followX.transform.position.x;
		}
		Vector2 followedScreen = cam.WorldToScreenPoint(lFollowedPos);
		Vector2 wantDist = followedScreen - wantedPositionTransformed;
		wantedDistFromWantedPosition = wantDist.magnitude;
		maxAllowedSpeedsAtTheMoment = posSpds + new Vector3(switchAccel,switchAccel);
		minAllowedSpeedsAtTheMoment = posSpds - new Vector3(switchAccel, switchAccel);
	}
	
	void checkCurrentResolution()
	{
		currentResolution = new Vector2(Screen.width, Screen.height);
		
		diffRatio = new Vector2(currentResolution.x / originalResolution.x, currentResolution.y / originalResolution.y);
		
		Rect camRect = cam.GetComponent<tk2dCamera>().ScreenExtents;
		diffResolution = new Vector2(camRect.width, camRect.height) - originalResolution;
	}
	
	public void forceLock()
	{
		pup.SetUpdate(update, "update", UpdatePhase.LateUpdate);
	}
	
	Vector3 lPos;
	
	/// <summary>
	/// Allowed screen distance between target and wanted position. It drops at once to any smaller
	/// real distance and is shrunk each frame by the elastic adjustment.
	/// </summary>
	float wantedDistFromWantedPosition;
	void updateNotYetLocked()
	{
		if (toFollow == null)
		{
			pup.SetUpdate(null, "update");
			return;
		}
		
		//calculate new position
		Vector3 newPos = this.transform.position;
		lPos = newPos;
		
		Vector2 lFollowedPos = _toFollow.transform.position;
		if (followX != null)
		{
			lFollowedPos.x = followX.transform.position.x;
		}
		Vector2 followedScreen = cam.WorldToScreenPoint(lFollowedPos);
		
		//calculate distance to wantedPosition
		Vector2 wantDist = followedScreen - wantedPositionTransformed;
		
		
		//directly give it the diff between the distance to wantedPosition and wantedDistFromWantedPosition:
		//If followedPosition is closer to wantedPosition, wantedDistFromWantedPosition will be updated to equal followedPosition's distance to wantedPosition
		float dist = wantDist.magnitude;
		
		// Share of the allowance to remove this frame, e.g. an allowance of 100 with switchElast
		// 0.9 removes 10.
		float resolutionAdjust = wantedDistFromWantedPosition - (wantedDistFromWantedPosition * switchElast);
		
		if (dist < wantedDistFromWantedPosition)
		{
			wantedDistFromWantedPosition = dist;
		}
		
		
		// Zero when the target is inside the allowance; otherwise negative by the overshoot, e.g.
		// allowance 50 and distance 80 give -30, so the move runs against wantDist, as update does
		// with diff.
		float neededSpeed = wantedDistFromWantedPosition - dist;
		if (neededSpeed > switchMaxSpeed)
		{
			neededSpeed = switchMaxSpeed;
		}
		
		Vector2 newSpeeds = wantDist.normalized * neededSpeed;
		float uncappedSpeed = newSpeeds.magnitude;
		
		// Each axis is clamped into the window, which limits how far the speed can move from the
		// one it had when following began.
		if (newSpeeds.x > maxAllowedSpeedsAtTheMoment.x)
		{
			newSpeeds.x = maxAllowedSpeedsAtTheMoment.x;
		} 
		else if (newSpeeds.x < minAllowedSpeedsAtTheMoment.x)
		{
			newSpeeds.x = minAllowedSpeedsAtTheMoment.x;
		}
		
		if (newSpeeds.y > maxAllowedSpeedsAtTheMoment.y)
		{
			newSpeeds.y = maxAllowedSpeedsAtTheMoment.y;
		} 
		else if (newSpeeds.y < minAllowedSpeedsAtTheMoment.y)
		{
			newSpeeds.y = minAllowedSpeedsAtTheMoment.y;
		}
		
		float curSpeed = newSpeeds.magnitude;
		
		// Speed removed by the clamping is taken off the adjustment, so the allowance shrinks less
		// while the camera is held back.
		resolutionAdjust -= (uncappedSpeed - curSpeed);
		// Vertical motion is halved, and posSpds stores the halved value.
		newSpeeds.y *= 0.5f;
		
		posSpds = newSpeeds;
		// The window widens each frame, so the k-th frame allows ±k·switchAccel around the
		// starting speed.
		maxAllowedSpeedsAtTheMoment += new Vector3(switchAccel, switchAccel);
		minAllowedSpeedsAtTheMoment -= new Vector3(switchAccel, switchAccel);
		
		wantedDistFromWantedPosition -= resolutionAdjust;
		newPos += (Vector3)newSpeeds;
		
		// Elastic-mode y limits: -0.38·diffResolution.y at the top, and y - 0.5·diffResolution.y ≥
		// -3000 at the bottom; e.g. 240 px of extra height gives -91.2 and -2880.
		if (newPos.y > diffResolution.y * -0.38f)
		{
			newPos.y = diffResolution.y * -0.38f;
		}
		else if (newPos.y - (diffResolution.y * 0.5f) < -3000f)
		{
			newPos.y = -3000f + diffResolution.y * 0.5f;
		}
		
		transform.position = newPos;
	}
	
	/// <summary>
	/// Locked mode, with no speed window: e.g. a screen offset of (40, 0) and easeOut 0.25 move the
	/// camera by -10 in x.
	/// </summary>
	void update()
	{
		if (toFollow == null)
		{
			pup.SetUpdate(null, "update");
			return;
		}
		
		//calculate new position
		Vector3 newPos = this.transform.position;
		lPos = newPos;
		
		Vector2 lFollowedPos = _toFollow.transform.position;
		if (followX != null)
		{
			lFollowedPos.x = followX.transform.position.x;
		}
		Vector2 followedScreen = cam.WorldToScreenPoint(lFollowedPos);
		
		//distance between wantedPosition and followed
		Vector3 diff = followedScreen - wantedPositionTransformed;
		newPos -= diff * easeOut;
		
		// Locked mode has its own y limits: 0.5·diffResolution.y at the top and -3050 at the
		// bottom.
		if (newPos.y > diffResolution.y * 0.5f)
		{
			newPos.y = diffResolution.y * 0.5f;
		}
		else if (newPos.y < -3050f)
		{
			newPos.y = -3050f;
		}
		
		// Stores this frame's move so that beginToFollow can centre its speed window on it if
		// following restarts.
		posSpds = newPos - lPos;
		
		newPos = lPos + posSpds;
		transform.position = newPos;
	}
	
}
