/*
 * Moves one flock member toward a formation point, fights members of the opposite side, and
 * handles death and resurrection. FollowFlock steers the unit each time it is called and hands off
 * to BattleMove while a foe is close. battlingWith holds the current foe. BeginAttack copies it to
 * nearby allies, and WaitToDo timers keyed "endAttack" and "doNotAsk" end fights and block new
 * ones for a while. GetHitBy applies damage. Die removes the unit from myFlock.flockies and keeps
 * enemy corpses in deadOnes; ConvertTo and then ResurrectComplete move a corpse into the player's
 * flock.
 */
using UnityEngine;
using System;
using PupetMaster;
using DG.Tweening;
using PowerTools;
using System.Collections.Generic;

public class Flockie : Hurter {

	public float accel = 65f;
	public float frict = 1f;
	Vector2 posFromCenterOfFlock;
	public Flock myFlock;
	Vector2 speeds;
	float elasticity;
	float maxElasticity;
	bool moving = false;
	float minDistToMove;
	/// <summary>
	/// This divides the acceleration in FollowFlock; Start resets it to 75.
	/// </summary>
	float idleTreshold = 15f;
	float accelChange;
	Vector2 posFromFlockConst;
	float posInFlockConst;
	public Flockie battlingWith;
	public float health = 100f;
	protected float curHealth;
	/// <summary>
	/// Attack cooldown counted in FollowFlock calls. Each attack adds a jitter to it.
	/// </summary>
	public int attackFrequency = 30;
	int curAttackCooldown;
	bool _looksRight = false;
	CircleCollider2D colli;
	/// <summary>
	/// Counts down on each looksRight assignment; facing may only change again once it reaches
	/// zero.
	/// </summary>
	int coolingDownLooksRight = 0;
	float startMass;
	public float reach;
	public float accelWhenInCombat = 1f;
	public tk2dSpriteAnimation allyLibrary;
	bool doNotAskMe = false;

	void Start () {
		curHealth = health;
		// The Flock is found among the parent's children, and the unit registers itself with it.
		myFlock = transform.parent.GetComponentInChildren<Flock> ();
		if (myFlock != null) {
			myFlock.AddFlockie (this);
		}
		colIdentity = "flockie";
		startMass = rig.mass;
		idleTreshold = 75f;
		frict = .7f;

		// colli is null unless the collider is a CircleCollider2D. Its radius feeds the attack
		// range and the size of death and resurrection effects.
		colli = col as CircleCollider2D;

		pup.Listen ("combatFinished", onCombatFinished);

		playAnimWithTweens ("idle");
	}

	void onCombatFinished() {
		battlingWith = null;
	}

	internal void FollowFlock(bool ending, Vector2 spds) {
		// This falls by one on every call and may go negative; BattleMove attacks only while it is
		// below zero.
		curAttackCooldown--;
		if (battlingWith && !battlingWith.enabled)
			battlingWith = null;
		speeds = rig.velocity;

		Vector2 target = myFlock.target;

		// While the flock is stopping or this unit is fighting, it steers toward the flock's own
		// position instead of the target.
		if (myFlock.endingMovement || battlingWith != null)
			target = myFlock.transform.position;
		
		Vector2 diff = target - rig.position;

		int i = myFlock.flockies.Count;
		float distToTarget = diff.sqrMagnitude;
		float needed = 0;
		// The loop counts allies that are closer to the target, roughly in front (cosine above
		// 0.5, within 60 degrees) and not fighting. Those allies are ahead of this unit in the
		// queue.
		while (i-->0) {
			Flockie f = myFlock.flockies [i];
			float mag = (target - f.rig.position).sqrMagnitude;
			if (mag < distToTarget && f != this) {
				if (Vector2.Dot((target - f.rig.position).normalized, diff.normalized) > .5f && f.battlingWith == null)
					needed++;
			}

			Vector2 dif = rig.position - f.rig.position;
			mag = dif.sqrMagnitude;
			// A titan in combat pushes allies within 170 outward and turns off collision with them
			// for a WaitToDo of 2. Each ally moves 60% of the way to the point 170 away; an ally
			// at 100 lands at 0.6*170 + 0.4*100 = 142.
			if (myFlock.inCombat && this is FlockieTitan) {
				float rad = 170;
				if (mag < rad * rad && f != this) {
					Physics2D.IgnoreCollision (f.colli, colli);
					pup.WaitToDo (() => {
						Physics2D.IgnoreCollision (f.colli, colli, false);
					}, 2);
					Vector2 modifDiff = rig.position - dif.normalized * rad;
					f.rig.position = modifDiff * .6f +  f.rig.position * .4f;
				}
			}
		}
		// The count is smoothed (80% old, 20% new) and then clamped to 8 to 20.
		posInFlockConst = posInFlockConst * .8f + needed * .2f;


		Vector2 tgtDiffNormd = diff.normalized;

		posInFlockConst = Mathf.Max (posInFlockConst, 8);
		posInFlockConst = Mathf.Min (posInFlockConst, 20);

		// The aim point is pulled back toward the unit by posInFlockConst*25, which is 200 to 500,
		// but never past the unit. This makes units queue behind the target. With a value of 8 and
		// a unit 1000 away, the new diff is 800 long.
		diff = target - tgtDiffNormd * Mathf.Min (posInFlockConst * 25f, diff.magnitude) - rig.position;
		distToTarget = diff.magnitude;

		//attack
		if (battlingWith != null) {
			if (checkIfBattling (distToTarget, diff)) {
				BattleMove (diff);
				return;
			}
			else
				EndAttack ();
		}

		// Beyond 100, the unit accelerates with diff capped at 400: at most 400/75*65*2.5 ≈ 867
		// per call with default accel. Within 100, it averages velocity and diff so it settles on
		// the point.
		if (distToTarget>100) {
			if (distToTarget>400)
				diff = diff.normalized * 400;
			speeds += diff / idleTreshold * accel * 2.5f; //np sure why idleThreshold is here
		} else {
			//estimate velocity so that they arrive exactly at the position
			speeds = (speeds + diff) * .5f;
		}

		speeds *= frict;

		// After friction, the result is blended half and half with the current velocity to smooth
		// out changes.
		speeds = rig.velocity * .5f + speeds * .5f;
		if (myFlock.inCombat) {
			speeds *= accelWhenInCombat;
		}
		rig.velocity = speeds;
		// A threshold of 2 on x speed keeps facing from flipping on tiny drift. While the flock is
		// stopping, it follows the flock's speed instead.
		if (myFlock.endingMovement) {
			if (Mathf.Abs (spds.x) > 2)
				looksRight = spds.x < 0;
		} else if (Mathf.Abs (rig.velocity.x) > 2)
			looksRight = rig.velocity.x < 0;
		
		MoveAnim ();
		
	}

	void MoveAnim() {
		// An attack clip is never interrupted here. Below a squared speed of 1500 (about 38.7),
		// the unit is stopped and set to idle.
		if (currentAnim == "attack") return;

		if (speeds.sqrMagnitude > 1500) {
			playAnimWithTweens ("run");
		} else {
			rig.velocity = Vector2.zero;
			playAnimWithTweens ("idle");
		}
	}

	protected virtual bool checkIfBattling(float myMag, Vector2 dir) {
		return myMag < 300;
	}

	protected virtual void BattleMove(Vector2 dir) {

		// The unit closes a fraction of the gap to its foe each call: 0.45, or 0.25 for a Caster.
		// A titan also shifts its position directly instead of adding to velocity.
		Vector2 betweenUs = (battlingWith.transform.position - trans.position);
		if (!(this is Caster))
			speeds = betweenUs * .45f;
		else
			speeds = betweenUs * .25f;
		if (Mathf.Abs (speeds.x) > 2)
			looksRight = speeds.x < 0;
		if (this is FlockieTitan) {
			rig.position += dir * .55f;
		} else {
			speeds += dir * .55f;
		}
		MoveAnim ();

		// Range is the two radii plus 140, and a Caster attacks at any distance. The integer
		// Random.Range excludes its upper bound, so the default cooldown becomes 25 to 34.
		if (betweenUs.magnitude < colli.radius + battlingWith.colli.radius + 140 || this is Caster) {	//attack!!!
			if (curAttackCooldown < 0) {
				curAttackCooldown = attackFrequency + UnityEngine.Random.Range (-5, 5);
				MakeAnAttack ();
			}
		}
		speeds *= .92f * accelWhenInCombat;

		rig.velocity = speeds;
	}

	protected virtual void MakeAnAttack() {
		// The clip's animation event lands the hit, and completion of the clip returns the unit to
		// idle.
		anim.AnimationEventTriggered = OnHitAttack;
		anim.AnimationCompleted = OnFinishedAttack;
		AudioController.Play ("swords");
		playAnimWithTweens ("attack");
	}

	protected void OnFinishedAttack(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		playAnimWithTweens ("idle");
	}

	protected virtual  void OnHitAttack(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2, int arg3) {
		// The handler is cleared so that only the first event in an attack clip deals damage.
		anim.AnimationEventTriggered = null;
		if (battlingWith != null)
			battlingWith.GetHitBy (this);
	}

	public void GetHitBy (Hurter hurter) {
		curHealth -= hurter.attack;
		rig.velocity = Vector2.zero;
		// Velocity is zeroed, then an impulse of twice the hurter's expulsion pushes the unit away
		// from it.
		rig.AddForce ((rig.position - hurter.rig.position).normalized * hurter.expulsion * 2, ForceMode2D.Impulse);
		myFlock.Engage ();

		// The red tint fades back to white over 0.25s; the tween key "color" lets Die cancel it.
		spr.color = new Color (1, .5f, .5f, 1f);
		pup.Tween ("color", DOTween.To (() => {
			return spr.color;
		}, (x) => {
			spr.color = x;
		}, Color.white, .25f));

		if (curHealth <= 0) {
			#region blood

			var bpos = trans.position;
			bpos.z -= 1.01f;
			Puppet.instantiate ("fx/BloodBurst", bpos);

			#endregion
			Die ();
		}
		if (hurter is Flockie && battlingWith == null) {
			BeginAttack (hurter as Flockie);
		}

	}

	void Die() {
		// Player units are destroyed once the die clip ends. Enemy units go into deadOnes so they
		// can be resurrected. The Puppet is paused until ResurrectComplete resumes it.
		pup.CancelTween ("color");
		spr.color = Color.white;
		myFlock.flockies.Remove(this);
		if (myFlock.isMyFlock) {
			FPI.inst.UpdatePercent ();
			Puppet.instantiate ("smoke", transform.position + new Vector3 (0, -10, -17)).GetComponent<FXSmoke> ().blast(colli.radius);
			AudioController.Play ("die");
		} else {
			myFlock.deadOnes.Add (this);
			AudioController.Play ("kill");
		}


		pup.Pause();
		anim.enabled = true;
		anim.Play ("die");
		anim.AnimationCompleted = FinishDie;
		rig.velocity = new Vector2 (0, 0);
	}

	void FinishDie(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		if (myFlock.isMyFlock) {
			Destroy (gameObject);
			return;
		}
		anim.AnimationCompleted = null;
		// The corpse is moved to local z 2; ConvertTo sets it back to 0.
		Vector3 lpos = transform.localPosition;
		lpos.z = 2;



		transform.localPosition = lpos;
		rig.velocity = new Vector2 (0, 0);
	}


	public bool looksRight {
		get {
			return _looksRight;
		}
		set {		//do it less frequently
			// Every assignment decrements the counter. While it is positive, the value is ignored;
			// an accepted assignment blocks the next 20. The x scale flips only when facing
			// actually changes.
			if (coolingDownLooksRight-- > 0)
				return;
			else
				coolingDownLooksRight = 20;
			if (value != _looksRight) {
				_looksRight = value;
				Vector2 s = spr.scale;
				s.x *= -1;
				spr.scale = s;
			}
		}
	}

	void OnTriggerStay2D(Collider2D coll) {
		Base b = coll.GetComponent<Base> ();
		if (doNotAskMe)
			return;
		
		if (b && b.colIdentity == "flockie") {

			Flockie other = b as Flockie;
			if (battlingWith == null) {
				// A fight starts only across sides, when exactly one of the two units belongs to a
				// MyFlock.
				if ((other.myFlock is MyFlock) != (myFlock is MyFlock))
					BeginAttack (other);
			}
			else if (other == battlingWith) {
				pup.WaitToDo (EndAttack, 60, "endAttack");
			}
		}
	}

	void EndAttack() {
		// Mass goes back to normal, and doNotAskMe blocks triggers and recruitment for a WaitToDo
		// of 30.
		rig.mass = startMass;
		battlingWith = null;
		doNotAskMe = true;
		pup.WaitToDo (() => {
			doNotAskMe = false;
		}, 30, "doNotAsk");
	}

	void BeginAttack(Flockie flockie) {
		pup.WaitToDo (EndAttack, 60, "endAttack");
		// Mass doubles while fighting, and doubles again for player units, so the fighter moves
		// less from collisions.
		rig.mass = startMass * 2;
		if (myFlock as MyFlock)
			rig.mass *= 2;
		
		if (battlingWith == flockie)
			pup.CancelWaitToDo ("endAttack");
		// Recruitment is skipped when both this unit and the foe already have opponents.
		if (flockie.battlingWith != null && battlingWith != null)
			return;
		battlingWith = flockie;
		int i = myFlock.flockies.Count;
		// The method recruits the first idle ally in reach, scanning from the end of the list, and
		// returns. That ally repeats the scan, so the fight spreads one ally at a time. Units
		// already set to this foe are skipped.
		while (i-->0) {
			Flockie f = myFlock.flockies [i];
			if (f.battlingWith == null && f.InReach(flockie) && !f.doNotAskMe) {
				f.BeginAttack (flockie);
				return;
			}
		}
	}

	bool InReach (Flockie flockie) {
		Vector2 dif = rig.position - flockie.rig.position;
		float mag = dif.sqrMagnitude;
		// Squared distances are compared, which avoids a square root.
		if (mag < reach * reach)
			return true;
		return false;
	}

	internal void ConvertTo (MyFlock myFlock)
	{
		transform.parent = myFlock.transform.parent;
		anim.Library = allyLibrary;
		this.myFlock = myFlock;
		// Its fight ended with its death: a paused unit does not hear combatFinished.
		battlingWith = null;
		// This matches the +2 that MyFlock.DelayedStart gives the player's starting units.
		accel += 2;
		rig.velocity = Vector2.zero;
		playAnim ("resurrect");
		anim.AnimationCompleted = ResurrectComplete;
		Vector3 lpos = transform.localPosition;
		lpos.z = 0;
		transform.localPosition = lpos;
		curHealth = health;

		Transform resfx = Puppet.instantiate ("res", transform.position + new Vector3(0, 0, -4)).transform;
		// A radius of 49 gives scale 0.2, and each further 33 adds 1. For example, radius 82 gives
		// 1.2 wide and 1.56 tall.
		float scl = .2f + (colli.radius - 49) / 33f;
		resfx.localScale = new Vector3 (scl, scl * 1.3f, 1f);
	}

	protected virtual void ResurrectComplete(tk2dSpriteAnimator arg1, tk2dSpriteAnimationClip arg2) {
		anim.AnimationCompleted = null;
		// The Puppet paused in Die resumes, the unit rejoins flockies, and the HUD percentage is
		// refreshed.
		pup.Resume ();
		myFlock.flockies.Add (this);
		FPI.inst.UpdatePercent ();
		rig.velocity = new Vector2 (0, 0);
	}

	public void playAnimWithTweens(string animation, bool playAnyway = false) {
		if (currentAnim == animation && !playAnyway)
			return;
		currentAnim = animation;

		pup.CancelTween ("animBaseScale");
		pup.CancelTween ("animBaseMove");

		// Only "attack", "idle" and "run" start a clip; any other name just updates currentAnim.
		if (animation.Equals ("attack")) {
			AnimAttack ();
		} else if (animation.Equals ("idle")) {
			AnimIdle ();
		} else if (animation.Equals ("run")) {
			AnimRun ();
		}
	}

	void AnimIdle() {
		anim.Play ("idle");
		sprTrans.localRotation = Quaternion.Euler (Vector3.zero);
		sprTrans.localPosition = Vector3.zero;
		idleUp ();
	}

	protected virtual void idleUp() {
		// idleUp and idleDown call each other through OnComplete, squashing and stretching the
		// sprite between 0.975 and 1.025 in a loop under the key "animBase".
		pup.Tween ("animBase", sprTrans.DOScale (new Vector3 (.975f, 1.025f, 1f), .80f).SetEase (Ease.OutQuint).OnComplete(idleDown));
	}

	protected virtual void idleDown() {
		pup.Tween ("animBase", sprTrans.DOScale (new Vector3 (1.025f, .975f, 1f), .81f).SetEase (Ease.OutQuint).OnComplete(idleUp));
	}

	void AnimRun() {
		anim.Play ("run");
		runUp ();
	}

	protected virtual void runUp() {
		// runUp and runDown alternate every 0.11s. runUp stretches the sprite and lifts it 8
		// units; runDown squashes it and drops it back.
		pup.Tween ("animBase", 
			sprTrans.DOScale (new Vector3 (.9f, 1.1f, 1f), .11f).SetEase (Ease.OutQuint).OnComplete(runDown),
			sprTrans.DOLocalMove (new Vector3(0, 8, 0), .11f).SetEase(Ease.OutQuint)
		);
	}

	protected virtual  void runNormalFromUpRightDown() {
		
	}

	protected virtual void runDown() {
		pup.Tween ("animBase", 
			sprTrans.DOScale (new Vector3 (1.025f, .975f, 1f), .11f).SetEase (Ease.OutQuint).OnComplete(runUp),
			sprTrans.DOLocalMove (Vector3.zero, .11f).SetEase(Ease.OutQuint)
		);
	}

	protected virtual void runNormalFromUpLeft() {

	}

	void AnimAttack() {
		anim.Play ("attack");
	}

	internal void Propelled ()
	{
		// A projectile hit ends the current fight and opens the doNotAsk window.
		EndAttack ();
	}
}
