/*
 * Runs a group of Flockie units as one body. Each fixed update it has every member follow the
 * flock, sums their health, checks for combat and moves the flock's anchor toward its target,
 * blended with the members' average position. Flocks that aren't the player's wander between
 * random targets, and in combat they chase the player's flock for a while before forgetting it. A
 * flock with no members adds itself to a static list of dead flocks, spawns a necromancy marker
 * and pauses. Necromance later raises the dead units into the player's flock up to its capacity
 * and destroys the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class Flock : Base
{
    public List<Flockie> flockies=new List<Flockie>();
    public List<Flockie> deadOnes=new List<Flockie>();
    /// <summary>
    /// Shared by all flocks: filled in Die, emptied by Necromance, and pruned when a flock is
    /// destroyed.
    /// </summary>
    public static List<Flock> deadFlocks=new List<Flock>();
    public Vector2 target;
    public Caller caller=new Caller();
    float minDistToMove=60;
    float distSlowDown=500;
    float speed=0.6f;
    float moveFriction=0.95f;
    float idleFriction=0.9f;
    float maxDist=1200;
    bool wasMoving;
    float speedAccordingToDistOfTarget;
    /// <summary>
    /// Velocity passed to every member each update. The movement updates build it up and friction
    /// slows it down.
    /// </summary>
    Vector2 speeds=default(Vector2);
    public bool endingMovement;
    public float totalHealth;
    public bool engaged;
    public bool isMyFlock;
    bool alreadyForgotten;
    bool dontReactToMyFlock;
    bool seenIt;
    Puppet myNecroMe;
    public bool inCombat=false;
    protected virtual void Start()
    {
        target=transform.position;
	pup.SetUpdate(MoveUpdate,"moveUpdate",UpdatePhase.FixedUpdate,-1);
	if (!isMyFlock) {
		FindRandomObjective ();
		speed = 0.3f;
	} else {
		speed=0.6f;
	}
	// Matched by the decrement in Die.
	GameHelper.instance.numFlocks++;
	GameMaster.caller.Listen ("endGameplay", DestroyMe);
    }

    void DestroyMe()
    {
	Destroy (gameObject);
    }
				void OnDestroy ()
				{
	GameMaster.caller.CancelListen ("endGameplay", DestroyMe);
	deadFlocks.Remove (this);
				}
    void FindRandomObjective()
    {
	Vector2 newTarget=new Vector2(); 
	if (name == "flock_Destroyer") {
			newTarget.x = UnityEngine.Random.Range (-4300, -1600);
			newTarget.y = UnityEngine.Random.Range (-3200, -1900);
		} else {
			newTarget.x=UnityEngine.Random.Range (-4400,4400);
			newTarget.y=UnityEngine.Random.Range (-3200,3200);
		}
	target=newTarget;
	// Reschedules itself, so the flock picks a new target after a random wait of 260 to 500 until
	// the "newObjective" wait is cancelled.
	pup.WaitToDo(FindRandomObjective,UnityEngine.Random.Range (260,500),"newObjective");
    }
    protected void MoveUpdate()
    {
		if (!isMyFlock) {
				target.x = Mathf.Clamp (target.x, -5800, 4600);
	target.y = Mathf.Clamp (target.y, -3500, 3200);
		}
	// totalHealth and inCombat are recomputed from scratch on every update.
	int i=flockies.Count;
	Vector3 avgPos=new Vector3();
	totalHealth=0;
	inCombat=false;
	while(i-->0)
	{
	    flockies[i].FollowFlock(endingMovement,speeds);
	    totalHealth+=flockies[i].health;
	    avgPos+=flockies[i].transform.position;
	    if(flockies[i].battlingWith!=null)
	    {
		    inCombat=true;
	    }
	}
	if(flockies.Count>0)
	{
	    if(!endingMovement)
	    {
		avgPos/=flockies.Count;
		// Only 1% of the gap is applied per step. Example: a target 1000 units away moves the
		// anchor 10 units before blending.
		Vector3 dir=(((Vector3)target)-trans.position)*0.01f;
		dir.z=0;
		if(!isMyFlock)
		{
			// Enemy flocks pull 25% toward their members' average position, while the player's
			// flock pulls only 10%.
			base.transform.position=(base.transform.position+dir)*0.75f+avgPos*0.25f;
		}
		else
		{
		base.transform.position=(base.transform.position+dir)*0.9f+avgPos*0.1f;
		}
	    }
	}
	else
	{
	    Die();
	}
	if(!isMyFlock)
	{
		if(inCombat)
		{
			// Once in combat, the wander timer stops and the target is reset toward the player's
			// flock on every update.
			pup.CancelWaitToDo("newObjective");
			GoTowardMyFlock();
		}
	}
    }
    void GoTowardMyFlock()
    {
	Vector2 dir=transform.position-MyFlock.instance.transform.position;
	target=(Vector2)transform.position-dir.normalized*320;
	if(!alreadyForgotten)
	{
		// alreadyForgotten keeps just one forget timer pending at a time.
		pup.WaitToDo(ForgetTheFlock,550,"forget");
		alreadyForgotten=true;
	}
    }
    void ForgetTheFlock()
    {
	if(!engaged)
	{
		alreadyForgotten=false;
		dontReactToMyFlock=true;
		pup.WaitToDo(RememberTheFlock,200,"forget");
		FindRandomObjective();
	}
    }
    void RememberTheFlock()
    {
		dontReactToMyFlock=false;
    }
    void FleeMyFlock()
    {
	Vector2 dir=transform.position-MyFlock.instance.transform.position;
	target=(Vector2)transform.position+dir.normalized*320;
    }
    /// <summary>
    /// Example: if the player's flock totals 100 health, this flock is weaker below 50 and stronger
    /// above 200.
    /// </summary>
    bool weakerThanMyFlock()
    {
	return totalHealth < MyFlock.instance.totalHealth * 0.5f;
    }
    bool seesMyFlock()
    {
	float dist=(transform.position-MyFlock.instance.transform.position).magnitude;
	// Each unit in either flock widens the sight range by 2. Example: 10 and 15 units raise the
	// effective range from 1200 to 1250.
	dist-=(MyFlock.instance.flockies.Count+flockies.Count)*2;
	return dist < 1200;
    }
    bool strongerThanMyFlock()
    {
	return totalHealth > MyFlock.instance.totalHealth * 2;
    }

    protected virtual void Die()
    {
	deadFlocks.Add (this);
	FPI.inst.ShowRightClick ();	
	// The marker appears 50 units above the last dead unit, so deadOnes must not be empty here.
	myNecroMe=Puppet.instantiate("NecromanceMe",deadOnes[deadOnes.Count-1].transform.position+new Vector3(0,50,-100)).GetComponent<Puppet>();
		GameMaster.caller.Call ("combatFinished");
		GameHelper.instance.numFlocks--;
    pup.Pause();
	}
	public  void NecromanceMe()
	{
		myNecroMe.Pool();
		int i=deadOnes.Count;
		// Sorted by ascending health and walked from the end, so the healthiest units are raised
		// first.
		deadOnes.Sort(delegate (Flockie x, Flockie y) {
	    return (int)x.health-(int)y.health;
	});
	// Raised units join flockies only when their resurrect clip ends, so the room is counted here.
	int room=MyFlock.instance.numMax-MyFlock.instance.flockies.Count;
	while(i-->0)
	{
			// Example: a capacity of 10 with 7 alive leaves room for 3. The three healthiest units
			// convert and the rest are destroyed.
			if(room-->0)
			{
			    deadOnes[i].ConvertTo(MyFlock.instance);
			}else{
	Destroy(deadOnes[i].gameObject);
		}
	}
	    Destroy(gameObject);
	}

    public void AddFlockie(Flockie character)
    {
	flockies.Add (character);
    }
    protected void GoToTarget(Vector2 target)
    {
	this.target=target;
	if(!wasMoving)
	{
		// Movement starts only if the target is more than minDistToMove (60) away.
		if ((target - (Vector2)transform.position).magnitude > minDistToMove) {
		    pup.SetUpdate (GoToTargetUpdate );
		}
	}
    }
    void GoToTargetUpdate()
    {
	endingMovement=false;
	Vector2 toDest=target-(Vector2)transform.position;
	if(toDest.magnitude<distSlowDown)
	{
	    speeds*=idleFriction;
	    if(toDest.magnitude < minDistToMove)
	    {
		pup.SetUpdate(absoluteSlowDown);
	    }
	}
	else
	{
	    // Friction runs from idleFriction when moving away from the target to moveFriction when
	    // heading straight at it. Example: a velocity perpendicular to the target gives 0.925.
	    float friction=Mathf.Lerp(idleFriction,moveFriction, (Vector2.Dot(speeds.normalized,toDest.normalized)+1)*0.5f);
	    speeds*=friction;
	}
	// distWeight is 0 at 60 units and 1 at 1200. Example: a target 630 units away gives 0.5.
	float distWeight=(toDest.magnitude - minDistToMove)/(maxDist-minDistToMove);
	speeds+=toDest.normalized*(speed + distWeight * speedAccordingToDistOfTarget);
    }
    void absoluteSlowDown()
    {
	speeds*=idleFriction;
	// Stops once speed falls below about 0.707 (a squared speed of 0.5), then zeroes the velocity
	// and clears the update.
	if(speeds.sqrMagnitude<0.5f)
	{
	    speeds=default(Vector2);
	    pup.SetUpdate(null);
	}
    }
    protected void StopMoving()
    {
	endingMovement=true;
	
	pup.SetUpdate(absoluteSlowDown);
    }
    internal void OnFormationBroken()
    {
    }

    internal void Engage()
    {
	// Engagement lasts 30 from the first call, and calls made in the meantime don't extend it.
	if(!engaged)
		{
		    engaged=true;
		    pup.WaitToDo(()=>{
				engaged=false;
		    },30,"unengage");
		}
    }

    internal void RandomizeChilds()
    {
	Flockie[]allChilds=transform.parent.GetComponentsInChildren<Flockie>();
	int i=allChilds.Length;
	// Walks the members once from the end, destroying each with a 10% chance until the random
	// quota, which is below half the count, is met. Fewer units may be removed.
	int toRemove=UnityEngine.Random.Range(0,(int)(allChilds.Length*0.5f));
	while(i-->0 && toRemove>0)
	{
			if(UnityEngine.Random.value>0.9f)
	    {
					Destroy(allChilds[i].gameObject);
					toRemove--;
	    }
	}
}
				internal static void Necromance ()
				{
								int i = deadFlocks.Count;
								while (i-->0) {
												{
																deadFlocks [i].NecromanceMe ();
												}
								}
								// Destroy is deferred, so each flock's own removal in OnDestroy
								// comes later. Clear empties the list right away.
								deadFlocks.Clear ();
				}
}
