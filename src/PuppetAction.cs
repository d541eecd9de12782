using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// <para>This class provides infrastructure for executing main tasks. Per mechanics it is implemented for executing actions (with lambda expressions), but due to the nature of it's <see cref="Exec">isntance-bound</see> execution it can be extended to perform any tasks desired by the user. In the effect of conjunction with a <see cref="Puppet"/> class which srtucturisation it is built on <c>PuppetAction</c> class acts as it's execution element and infrastructure. To avoid allocations, instances are recycled through a stack cache. The <see cref="Delay"/> class extends it with a frame countdown.</para>
/// <para>An implementation of puppet action allowing either immediately after call or with built-in priority order of execution.</para>
/// </summary>
public class PuppetAction {
	/// <summary>
	/// Pool kept apart from Delay's; Recycle pushes here and Get pops, so an old owner must not
	/// keep using a pooled action.
	/// </summary>
	private static Stack<PuppetAction> cache = new Stack<PuppetAction>();
	
	/// <summary>
	/// <para>Optional tag parameter added for ease of finding particular <c>PuppetActions</c>.</para>
	/// </summary>
	internal string tag;

	/// <summary>
	/// Whether It should be executing now or not. This can have multiple reasons (e.g. puppet being destroyed or paused). Taking into consideration the fact that this class represents the executioni of actions, further documentation will be a risk of repeating itself. As such <c>paused and other takes are only accessible with relation to the PuppetAction</c>
	/// </summary>
	protected bool _paused;
	protected bool _suspended;
	protected bool _destroyed;
	/// <summary>
	/// Order value partainig to order of execution of actions across many takes.
	/// </summary>
	protected int _order;
	protected UpdatePhase _phase;

	/// <summary>
	/// A lambda action (akin to closure but without the named_method checking) containing an action that we want to execute during the game. Lambda notation gives us a possibility of calling any method without argumentative sorting. 
	/// </summary>
	protected System.Action action;

	/// <summary>
	/// Determines whether <see cref="action"/> should be executed during this frame. System ensures functionality of this property per frame.
	/// </summary>
	internal bool canExec;
	/// <summary>
	/// True once update has removed the action from its list; Destroy then pools it at once instead
	/// of leaving it to update.
	/// </summary>
	public bool isOut;

	/// <summary> 
	/// Bool determining whether the instance has been recycled. Not the same as <see cref="destroyed"/>, as for order and recycling reasons after we remove <see cref="PuppetAction"/>, we place it on a cache pile to be 'recycled' by <see cref="Get">Get</see>. 
	/// </summary>
	protected bool recycled = false;

	/// <summary>
	/// Set only when an instance is first built; a recycled one keeps its first value.
	/// </summary>
	int index;

	/// <summary>
	/// A constructor required by the cache recycling system to work. In essence the default constructor will be called when Stack is empty.
	/// </summary>
	public PuppetAction(){}

	// a static access allowing for NEW objects instantiation and recirculation (saving memory).
	public static PuppetAction Get(System.Action act, int order, string tag, UpdatePhase phase = UpdatePhase.Update)
	{
		PuppetAction pa;
		if(cache.Count > 0)
		{
			pa = cache.Pop();
		}
		else
		{
			pa = new PuppetAction();
			pa.index = PuppetMaster.index++;
		}

		pa.tag = tag;
		pa._order = order;
		pa._phase = phase;
		pa.recycled = pa.destroyed = false;
		pa.action = act;

		// A new or recycled action stays out of every list until suspended is set to false, which
		// queues it through AddTask.
		pa.suspended = true;
		pa.paused = false;

		return pa;
	}

	// property determining whether an element is paused or not. Determines whether element might be executed or possibly destroyed. Property has many dependencies (within this class ones) and accessing it as is, is discouraged.
	public bool paused {
		get {
			return _paused; }
		set {
			// Pausing only clears canExec, and update then drops the action. Resuming queues it
			// again only if it is neither suspended nor destroyed.
			if (value != _paused) {
				canExec = false;
				if (!_suspended && !value && !_destroyed) {
					PuppetMaster.instance.AddTask (this);
					isOut = false;
					canExec = true;
				}
				else
					canExec = false;
				_paused = value;
			}
		}
	}
	// identical to above but for suspended variable
	public bool suspended {
		get {
			return _suspended; }
		set {
			if (value != _suspended) {
				// Clearing suspended queues the action only if it is neither paused nor destroyed.
				if (!_paused && !value && !_destroyed) {
					PuppetMaster.instance.AddTask (this);
					isOut = false;
					canExec = true;
				}
				else 
					canExec = false;
				_suspended = value;
			}
		}
	}
	// identical to above but for destroyed variable
	public bool destroyed {
		get {
			return _destroyed; }
		set {
			if (value != _destroyed) {
				// Setting destroyed back to false does not restore canExec; the action runs again
				// only after a paused or suspended change queues it.
				if (value) {
					canExec = false;
				}
				_destroyed = value;
			}
		}
	}
	// debug getter for the order (no setter)
	public int order {
		get {
			return _order; }
	}
	// debug getter for the phase (no setter)
	public UpdatePhase phase {
		get {
			return _phase; }
	}

	/// <summary>
	/// A method checking if <see cref="canExec"/> is set to true and if so, effectively executes a preset at start of this instance. This element is called by <see cref="PuppetMaster">PuppetMaster</see> in order to <b>execute</b> the preset <see cref="action"/>. 
	/// </summary>
	public virtual void Exec() {
		if (canExec) {
			action();
		}
	}

	/// <summary>
	/// Destroys <c>PuppetAction</c> element; when it is already out of the execution list it is placed back in the cache right away. 
	/// </summary>
	public virtual void Destroy()
	{
		// While the action is still listed it is only flagged, and update pools it when it next
		// finds it destroyed.
		if(isOut)
		{
			Recycle();
		}
		destroyed = true;
	}
	// destroys this instance and places it on given structure for reallocation (new).
	internal virtual void Recycle()
	{	
		// Stops one instance from being pushed twice and then handed out to two owners.
		if(!recycled)
		{
			cache.Push(this);
			recycled = true;
		}
	}
}
