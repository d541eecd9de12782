/*
 * Counts down Exec calls, then runs an action once and retires itself. Get takes an instance from
 * this class's own stack, or reuses orig, and resets its state. Recycle unregisters it from its
 * puppet and pushes it back onto the stack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Delay : PuppetAction {
	private static Stack<Delay> cache = new Stack<Delay>();
	
	public int time;
	Puppet pup;
	public static Delay Get(Puppet pup, int time, System.Action act, string tag, int order = 0, UpdatePhase phase = UpdatePhase.Update, Delay orig = null)
	{
		Delay pa = orig;
		if(pa == null)
		{
			if(cache.Count > 0)
			{
				pa = cache.Pop();
			}
			else
			{
				pa = new Delay();
			}
		}
		pa.tag = tag;
		pa._order = order;
		pa._phase = phase;
		pa.recycled = pa.destroyed = false;
		pa.action = act;
		pa.time = time;

		if (orig == null)
			pa.suspended = true;

		pa.paused = pa.destroyed = false;

		pa.pup = pup;
				
		return pa;
	}

	public void Destroy(bool massDestroy)
	{
		Destroy();
		pup = null;
	}

	public override void Destroy()
	{
		if(isOut)
		{
			Recycle();
		}
		destroyed = true;
	}

	public override void Exec()
	{
		if(!canExec)	return;

		// The action runs on call time+1: with time 2, the checks see 2 and 1 and return, then see
		// 0 and run it.
		if(time-- > 0)
			return;

		action();
		Destroy();
	}


	internal override void Recycle()
	{
		if(recycled)
		{
			return;
		}
		recycled = true;
		if(pup != null)
		{
			pup.RemoveDelay(this);
			pup = null;
		}
		cache.Push(this);

	}
}	
