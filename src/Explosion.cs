/*
 * A pooled Hurter. Each time it is instantiated it resets its hit list, turns its collider on for
 * a moment and shakes the screen by an amount that grows with its size. It then fades and
 * stretches its sprite and returns to the pool. While the collider is on, each enemy Flockie it
 * touches is hit once with the master's attack and propelled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class Explosion : Hurter
{ 
    public Flockie master;
    /// <summary>
    /// Flockies already hit by this blast. The list is cleared on each reuse so a pooled explosion
    /// can hit them again.
    /// </summary>
    List<Flockie> damaged=new List<Flockie>();
    void OnInstantiate()
    {
		damaged.Clear ();
                                if (col!=null)
                                {
                                                col.enabled=true;
                                                pup.WaitToDo(()=>{
                                                                col.enabled=false;
                                                }
                                                ,5);
				GameHelper.instance.shaker.shock(0.2f+0.2f*trans.localScale.x,70+10*trans.localScale.x,70+10*trans.localScale.x,8);
                                }
		spr.scale = new Vector3 (1, 0.1f, 1);
		spr.color = Color.white;
		pup.Tween ("animExplode",
		 DOTween.To(()=>spr.color, x=>spr.color=x, new Color(1,1,1,0), col==null ? 0.22f : 1.05f)
		.SetEase(Ease.OutCirc)
		.OnComplete(pup.Pool)
		,DOTween.To(()=>spr.scale, x=>spr.scale=x, new Vector3(0.75f,1,1),col==null ? 0.22f : 1.05f)
		.SetEase(Ease.OutExpo)
		);
    }
    void OnTriggerEnter2D(Collider2D otherCol)
    {
		if(otherCol.attachedRigidbody!=null)
		{
			Flockie other = otherCol.attachedRigidbody.GetComponent<Base>() as Flockie;
			// Hits only flockies on the side opposite the master, each at most once per blast.
			if(other && other.colIdentity=="flockie" && !damaged.Contains(other) && other.myFlock.isMyFlock != master.myFlock.isMyFlock)
			{
				damaged.Add(other);
				// The master's attack is copied at hit time, so any change made to it after
				// spawning still applies.
				attack=master.attack;
				other.GetHitBy(this);
				other.Propelled();
		   	 }
		}
    }
}
