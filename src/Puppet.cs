/*
 * Tracks the delays, per-frame actions, event listeners, DOTween tweens and input bindings of a
 * Unity GameObject. OnDisable suspends them, OnEnable resumes them, and destruction or pooling
 * cancels them. checkIfActive sets this component's enabled flag from PuppetMaster.gameState, the
 * paused and pooled flags, and activeState or activeStates, so game-state changes drive all of
 * that suspension. Static preload, instantiate and Pool share a name-keyed cache of stacks of
 * inactive objects, which are reused before anything new is loaded or instantiated. ListenObject
 * and TweenPausedCouple records are recycled through their own static stacks. Suspension comes
 * from enabling, while pausing comes from callers, and the two are kept in separate flags.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;

[Serializable]
public class Puppet : MonoBehaviour
{
	/// <summary>
	/// Shared by every puppet; it is only incremented in Awake to number renamed objects.
	/// </summary>
	public static int index = 0;
	/// <summary>
	/// Maps a pool key (poolPath, a resource name or an original's name) to a stack of pooled
	/// objects; being static, it is shared by all puppets and outlives scene loads.
	/// </summary>
	static Dictionary<string, Stack<GameObject>> cache = new Dictionary<string, Stack<GameObject>>();

	/// <summary>
	/// Created by the first Awake that finds it null.
	/// </summary>
	internal static PuppetMaster puppetMaster;

	/// <summary>
	/// None keeps the puppet always enabled, Multi defers to activeStates, and any other value
	/// enables it only when the game state equals it.
	/// </summary>
	public GameState activeState = GameState.Play;
	public GameState[] activeStates;

	/// <summary>
	/// Null until the first Tween call, so every tween method checks for null first.
	/// </summary>
	Dictionary<string, TweenPausedCouple> tweens;
	List<ListenObject> listens;

	/// <summary>
	/// Holds each behaviour's enabled flag at suspension so it can be restored; null until the
	/// first suspension, which is why OnEnable checks it.
	/// </summary>
	Dictionary<Behaviour, bool> enabledComponents;

	internal List<Delay> myDelays = new List<Delay>();
	internal List<PuppetAction> myUpdates = new List<PuppetAction>();

	/// <summary>
	/// Rigidbody state saved on suspension and written back on resume.
	/// </summary>
	protected Rigidbody2D rig;
	protected Vector3 vel;
	protected float drag;
	protected float angDrag;

	/// <summary>
	/// Pool key for this object; when it is non-empty at Awake, the object also subscribes to
	/// endGameplay.
	/// </summary>
	public string poolPath;
	public bool persistScenes = false;
	/// <summary>
	/// Set by Pause and Resume; pooled is set by Pool and cleared by OnEnable and Unpool, and
	/// either flag forces checkIfActive to disable the puppet.
	/// </summary>
	bool paused = false;
	bool pooled = false;

	Behaviour[] behaviours;
	Renderer[] renderers;
	Collider[] colliders;
	public int myPlayer;
	/// <summary>
	/// Removed from behaviours so suspension leaves them running, but Pool and Unpool still switch
	/// them off and back on.
	/// </summary>
	public Behaviour[] neverPause = new Behaviour[0];

	/// <summary>
	/// Per tag, closures that unregister (Out) or re-register (In) an input binding; suspension
	/// runs them without removing the entries, so OnEnable can replay In.
	/// </summary>
	Dictionary<string, Action> controlCollectionOut = new Dictionary<string, Action>();
	Dictionary<string, Action> controlCollectionIn = new Dictionary<string, Action>();

	#region Awake-Enable-Disable-Destroy
	/// <summary>
	/// Component arrays are gathered before checkIfActive, which may disable this component and so
	/// reach SuspendComponents, which iterates them.
	/// </summary>
	void Awake()
	{
		// For example, a name containing currency becomes coin 0, and the next one becomes coin 1.
		if (base.name.Contains("currency"))
		{
			base.name = "coin " + index++;
		}
		if (Puppet.puppetMaster == null)
		{
			Puppet.puppetMaster = new GameObject("PuppetMaster", typeof(PuppetMaster)).GetComponent<PuppetMaster>();
		}
		this.UpdateBehavioursInitial();
		// Every game-state change re-evaluates whether this puppet should be enabled.
		PuppetMaster.caller.Listen("changeGameState", new Action(this.checkIfActive));
		this.checkIfActive();
		if (this.poolPath != null && this.poolPath != string.Empty)
		{
			this.PreparePool(this.poolPath);
		}
	}
	/// <summary>
	/// The first enable can come before any disable, so enabledComponents may still be null here.
	/// </summary>
	void OnEnable()
	{
		this.pooled = false;
		this.UnSuspendTween();
		if (this.enabledComponents != null)
		{
			this.UnSuspendComponents();
		}
		this.UnSuspendWaitToDo();
		this.UnSuspendUpdate();
		this.UnSuspendControls();
	}
	/// <summary>
	/// Suspension keeps every entry so OnEnable can restore it; OnDestroy cancels them instead.
	/// </summary>
	void OnDisable()
	{
		this.SuspendTween();
		this.SuspendComponents();
		this.SuspendWaitToDo();
		this.SuspendUpdate();
		this.SuspendControls();
	}
	/// <summary>
	/// Both endGameplay handlers are removed because PreparePool registers only one of them; a new
	/// delegate for the same instance method compares equal to the registered one.
	/// </summary>
	void OnDestroy()
	{
		this.CancelUpdate();
		this.CancelWaitToDo();
		this.CancelTween();
		this.CancelListen();
		PuppetMaster.caller.CancelListen("endGameplay", new Action(this.Pool));
		PuppetMaster.caller.CancelListen("endGameplay", new Action(this.DestroyMe));
		PuppetMaster.caller.CancelListen("changeGameState", new Action(this.checkIfActive));
	}
	void UpdateBehavioursInitial()
	{
		// GetComponentsInChildren includes this object and nested puppets but skips inactive
		// children; UpdateBehaviours detaches nested puppets before calling this.
		this.behaviours = base.GetComponentsInChildren<Behaviour>();
		this.renderers = base.GetComponentsInChildren<Renderer>();
		this.colliders = base.GetComponentsInChildren<Collider>();

		this.rig = base.GetComponent<Rigidbody2D>();

		if (this.neverPause != null && this.neverPause.Length > 0)
		{
			this.behaviours = Array.FindAll<Behaviour>(this.behaviours, (Behaviour x) => Array.IndexOf<Behaviour>(this.neverPause, x) == -1);
		}
	}
	#endregion

	#region MyDelays
	void SuspendComponents()
	{
		if (this.enabledComponents == null)
		{
			this.enabledComponents = new Dictionary<Behaviour, bool>();
		}
		int i = this.behaviours.Length;
		while (i-- > 0)
		{
			Behaviour behaviour = this.behaviours[i];
			// This component is recorded as enabled regardless, because OnDisable runs after its
			// own flag has already gone false; restoring false would undo the enable that
			// triggered OnEnable.
			this.enabledComponents[behaviour] = behaviour.enabled || behaviour == this;
			behaviour.enabled = false;
		}

		if (this.rig)
		{
			vel = this.rig.velocity;
			drag = rig.drag;
			angDrag = rig.angularDrag;

			// Huge drag plus Sleep hold the body in place while suspended; velocity, drag and
			// angular drag were saved just above.
			rig.drag = 10000f;
			rig.angularDrag = 10000f;
			rig.Sleep();
		}
	}
	/// <summary>
	/// Restores the flags recorded by SuspendComponents, then gives the rigidbody back its saved
	/// drag and velocity.
	/// </summary>
	void UnSuspendComponents()
	{
		int i = this.behaviours.Length;
		while (i-- > 0)
		{
			Behaviour behaviour = this.behaviours[i];
			behaviour.enabled = this.enabledComponents[behaviour];
		}

		if (rig)
		{
			rig.angularDrag = angDrag;
			rig.drag = drag;
			rig.velocity = vel;
			// The saved velocity is cleared once applied, so it cannot be reapplied by a later
			// resume.
			vel = Vector3.zero;
			rig.WakeUp();
		}
	}
	/// <summary>
	/// A tagged call replaces the last delay with that tag, and a null action with a tag only
	/// cancels it; the new delay starts suspended when the puppet is disabled, so it waits until
	/// OnEnable.
	/// </summary>
	public void WaitToDo(Action action, int time, string tag = null, UpdatePhase phase = UpdatePhase.logicStandard, int priority = 0)
	{
		if (tag != null)
		{
			Delay waitToDo = this.GetWaitToDo(tag: tag);
			if (waitToDo != null)
			{
				waitToDo.Destroy();
			}
		}
		if (action == null)
		{
			return;
		}
		Delay myDelay = Delay.Get(pup: this, time: time, act: action, tag: tag, order: priority, phase: phase);
		myDelay.suspended = !base.enabled;
		this.myDelays.Add(item: myDelay);
	}
	/// <summary>
	/// Scans from the end, so with duplicate tags the most recently added match is returned.
	/// </summary>
	public Delay GetWaitToDo(string tag)
	{
		int i = this.myDelays.Count;
		while (i-- > 0)
		{
			if (this.myDelays[i].tag == tag)
			{
				return this.myDelays[i];
			}
		}
		return null;
	}
	/// <summary>
	/// With no tag, every delay is destroyed with the true flag and the list is emptied; with a
	/// tag, only the last-added match is destroyed.
	/// </summary>
	public void CancelWaitToDo(string tag = null)
	{
		if (tag == null)
		{
			int i = this.myDelays.Count;
			while (i-- > 0)
			{
				this.myDelays[i].Destroy(true);
			}
			this.myDelays.Clear();
		}
		else
		{
			Delay waitToDo = this.GetWaitToDo(tag: tag);
			if (waitToDo != null)
			{
				waitToDo.Destroy();
			}
		}
	}
	/// <summary>
	/// Marks every delay suspended; this is separate from the paused flag that PauseWaitToDo sets.
	/// </summary>
	void SuspendWaitToDo(string tag = null)
	{
		int i = this.myDelays.Count;
		while (i-- > 0)
		{
			this.myDelays[i].suspended = true;
		}
	}
	public void PauseWaitToDo(string tag = null)
	{
		if (tag == null)
		{
			int i = this.myDelays.Count;
			while (i-- > 0)
			{
				this.myDelays[i].paused = true;
			}
		}
		else
		{
			Delay waitToDo = this.GetWaitToDo(tag: tag);
			if (waitToDo != null)
			{
				waitToDo.paused = true;
			}
		}
	}
	void UnSuspendWaitToDo()
	{
		int i = this.myDelays.Count;
		while (i-- > 0)
		{
			this.myDelays[i].suspended = false;
		}
	}
	public void UnPauseWaitToDo(string tag = null)
	{
		if (tag == null)
		{
			int i = this.myDelays.Count;
			while (i-- > 0)
			{
				this.myDelays[i].paused = false;
			}
		}
		else
		{
			Delay waitToDo = this.GetWaitToDo(tag: tag);
			if (waitToDo != null)
			{
				waitToDo.paused = false;
			}
		}
	}
	#endregion

	#region My PuppetActions
	/// <summary>
	/// Replacement also works for a null tag: GetAndRemoveUpdate(null) finds the last untagged
	/// entry, so a second untagged SetUpdate replaces the first.
	/// </summary>
	public void SetUpdate(Action action, string tag = null, UpdatePhase phase = UpdatePhase.logicStandard, int priority = 0)
	{
		PuppetAction setupUpdate = this.GetAndRemoveUpdate(tag: tag);
		if (setupUpdate != null)
		{
			setupUpdate.Destroy();
		}
		if (action == null)
		{
			return;
		}
		PuppetAction myUpdate = PuppetAction.Get(act: action, order: priority, tag: tag, phase: phase);
		myUpdate.suspended = !base.enabled;
		this.myUpdates.Add(item: myUpdate);
	}
	PuppetAction GetUpdate(string tag)
	{
		int i = this.myUpdates.Count;
		while (i-- > 0)
		{
			if (this.myUpdates[i].tag == tag)
			{
				return this.myUpdates[i];
			}
		}
		return null;
	}
	/// <summary>
	/// The entry is taken out of myUpdates before the caller destroys it, so the list never keeps a
	/// destroyed action.
	/// </summary>
	PuppetAction GetAndRemoveUpdate(string tag)
	{
		int i = this.myUpdates.Count;
		while (i-- > 0)
		{
			if (this.myUpdates[i].tag == tag)
			{
				PuppetAction update = this.myUpdates[i];
				this.myUpdates.RemoveAt(index: i);
				return update;
			}
		}
		return null;
	}
	/// <summary>
	/// With no tag, every action is destroyed and the list emptied; with a tag, only the last-added
	/// match.
	/// </summary>
	public void CancelUpdate(string tag = null)
	{
		if (tag == null)
		{
			int i = this.myUpdates.Count;
			while (i-- > 0)
			{
				this.myUpdates[i].Destroy();
			}
			this.myUpdates.Clear();
		}
		else
		{
			PuppetAction removeUpdate = this.GetAndRemoveUpdate(tag: tag);
			if (removeUpdate != null)
			{
				removeUpdate.Destroy();
			}
		}
	}
	void SuspendUpdate()
	{
		int i = this.myUpdates.Count;
		while (i-- > 0)
		{
			this.myUpdates[i].suspended = true;
		}
	}
	public void PauseUpdate(string tag = null)
	{
		if (tag == null)
		{
			int i = this.myUpdates.Count;
			while (i-- > 0)
			{
				this.myUpdates[i].paused = true;
			}
		}
		else
		{
			PuppetAction update = this.GetUpdate(tag: tag);
			if (update != null)
			{
				update.paused = true;
			}
		}
	}
	void UnSuspendUpdate()
	{
		int i = this.myUpdates.Count;
		while (i-- > 0)
		{
			this.myUpdates[i].suspended = false;
		}
	}
	public void UnPauseUpdate(string tag = null)
	{
		if (tag == null)
		{
			int i = this.myUpdates.Count;
			while (i-- > 0)
			{
				this.myUpdates[i].paused = false;
			}
		}
		else
		{
			PuppetAction update = this.GetUpdate(tag: tag);
			if (update != null)
			{
				update.paused = false;
			}
		}
	}
	#endregion

	#region My Listeners
	/// <summary>
	/// When PuppetMaster.gameCaller is null, the request is dropped without registering anything.
	/// </summary>
	public void Listen<T>(string toListen, Action<T> action)
	{
		if (PuppetMaster.gameCaller != null)
		{
			if (this.listens == null)
			{
				this.listens = new List<ListenObject>();
			}
			ListenObject myListen = ListenObject.Get<T>(listen: toListen, action: action, pup: this, gameCaller: PuppetMaster.gameCaller);
			this.listens.Add(item: myListen);
		}
	}

	public void Listen(string toListen, Action action)
	{
		if (PuppetMaster.gameCaller != null)
		{
			if (this.listens == null)
			{
				this.listens = new List<ListenObject>();
			}
			// ListenObject.Get registers its gated Call wrapper, so the action runs only while the
			// puppet is enabled, and CancelListen removes it.
			ListenObject myListen = ListenObject.Get(listen: toListen, action: action, pup: this, gameCaller: PuppetMaster.gameCaller);
			this.listens.Add(item: myListen);
		}
	}
	/// <summary>
	/// The stored action is compared with object ==, which is reference equality, so the caller
	/// must pass the same delegate instance it gave to Listen.
	/// </summary>
	public void CancelListen(string toListen, object action)
	{
		if (this.listens == null)
		{
			return;
		}
		if (PuppetMaster.gameCaller != null)
		{
			// Find returns null when nothing matches, and then there is nothing to cancel.
			ListenObject listenObject = this.listens.Find((ListenObject x) => x.listen == toListen && x.action == action);
			if (listenObject != null)
			{
				listenObject.Delete();
				this.listens.Remove(item: listenObject);
			}
		}
	}
	/// <summary>
	/// Delete unregisters each record and returns it to ListenObject's pool.
	/// </summary>
	public void CancelListen()
	{
		if (this.listens == null)
		{
			return;
		}
		int i = this.listens.Count;
		while (i-- > 0)
		{
			this.listens[i].Delete();
		}
		this.listens.Clear();
	}
	#endregion

	#region My Tweens
	/// <summary>
	/// An existing group with the same tag is cancelled first, so each tag holds at most one group.
	/// </summary>
	public void Tween(string tag, params Tweener[] tweens)
	{
		if (this.tweens == null)
		{
			this.tweens = new Dictionary<string, TweenPausedCouple>();
		}
		if (this.tweens.ContainsKey(tag))
		{
			this.CancelTween(tag: tag);
		}
		int i = tweens.Length;
		Tweener master = null;
		// This picks the tween with the longest duration plus delay as master. Every tween but the
		// master loses auto-kill. For example, with durations 1, 3 and 2 and no delays, the master
		// is the 3-second tween. An empty array leaves master null, and the next call then throws.
		while (i-- > 0)
		{
			if (master != null)
			{
				if (master.Duration(includeLoops: true) + master.Delay() < tweens[i].Duration(includeLoops: true) + tweens[i].Delay())
				{
					master.SetAutoKill(autoKillOnCompletion: false);
					master = tweens[i];
				}
				else
				{
					tweens[i].SetAutoKill(autoKillOnCompletion: false);
				}
			}
			else
			{
				master = tweens[i];
			}
		}
		// Killing the master cancels the whole group, which kills the other tweens that were kept
		// alive without auto-kill.
		master.OnKill(delegate
		{
			this.CancelTween(tag);
		});
		// The group is created suspended when the puppet is disabled, and paused when the master
		// is not playing.
		TweenPausedCouple myTween = TweenPausedCouple.Get(tween: tweens, master: master, suspended: !base.enabled);
		this.tweens.Add(key: tag, value: myTween);
	}
	/// <summary>
	/// Kill clears the master's OnKill before killing it, so the callback that Tween registered
	/// never re-enters this method while Values is being enumerated.
	/// </summary>
	public void CancelTween(string tag = null)
	{
		if (this.tweens == null)
		{
			return;
		}
		if (tag == null)
		{
			foreach (TweenPausedCouple tween in this.tweens.Values)
			{
				tween.Kill();
			}
			this.tweens.Clear();
		}
		else
		{
			TweenPausedCouple value;
			if (this.tweens.TryGetValue(key: tag, value: out value))
			{
				// The entry is removed before Kill, so the dictionary no longer holds a killed
				// group.
				this.tweens.Remove(key: tag);
				value.Kill();
			}
		}
	}
	/// <summary>
	/// Pausing is independent of suspension; a group plays again only when both flags are false.
	/// </summary>
	public void PauseTween(string tag = null)
	{
		if (this.tweens == null)
		{
			return;
		}
		if (tag == null)
		{
			foreach (TweenPausedCouple tween in this.tweens.Values)
			{
				tween.paused = true;
			}
		}
		else
		{
			TweenPausedCouple value;
			if (this.tweens.TryGetValue(tag, out value))
			{
				value.paused = true;
			}
		}
	}
	public void UnPauseTween(string tag = null)
	{
		if (this.tweens == null)
		{
			return;
		}
		if (tag == null)
		{
			foreach (TweenPausedCouple tween in this.tweens.Values)
			{
				tween.paused = false;
			}
		}
		else
		{
			TweenPausedCouple value;
			if (this.tweens.TryGetValue(tag, out value))
			{
				value.paused = false;
			}
		}
	}
	/// <summary>
	/// Suspends every group; OnDisable calls it with no tag.
	/// </summary>
	void SuspendTween(string tag = null)
	{
		if (this.tweens == null)
		{
			return;
		}
		foreach (TweenPausedCouple tween in this.tweens.Values)
		{
			tween.suspended = true;
		}
	}
	void UnSuspendTween(string tag = null)
	{
		if (this.tweens == null)
		{
			return;
		}
		foreach (TweenPausedCouple tween in this.tweens.Values)
		{
			tween.suspended = false;
		}
	}
	#endregion

	#region My Controls
	/// <summary>
	/// Replaces any binding with this tag, and binds only while enabled with a non-null action;
	/// each closure reads myPlayer when it runs, not when it is created.
	/// </summary>
	public void RegisterControl(InputPhase phase, ControllerButton input, Action action, string tag, int firstRepeatCooldown = 30, int repeatCooldown = 15)
	{
		this.UnRegisterControl(tag: tag);
		if (base.enabled && action != null)
		{
			this.controlCollectionIn[tag] = (() => Inputs.RegisterControl(phase: phase, button: input, player: this.myPlayer, action: action, firstRepeatCooldown: firstRepeatCooldown, repeatCooldown: repeatCooldown));
			this.controlCollectionIn[tag]();
			this.controlCollectionOut[tag] = (() => Inputs.UnRegisterControl(phase: phase, button: input, player: this.myPlayer, action: action));
		}
	}
	/// <summary>
	/// Runs the stored unregister closure, then forgets both closures for the tag.
	/// </summary>
	public void UnRegisterControl(string tag)
	{
		Action controle;
		if (this.controlCollectionOut.TryGetValue(key: tag, value: out controle))
		{
			this.controlCollectionOut[tag]();
			this.controlCollectionOut.Remove(key: tag);
			this.controlCollectionIn.Remove(key: tag);
		}
	}
	/// <summary>
	/// Unregisters every binding but keeps both dictionaries, so UnSuspendControls can register
	/// them again.
	/// </summary>
	void SuspendControls()
	{
		foreach (Action method in this.controlCollectionOut.Values)
		{
			method();
		}
	}
	void UnSuspendControls()
	{
		foreach (Action method in this.controlCollectionIn.Values)
		{
			method();
		}
	}
	#endregion

	#region Pool&Istantiate
	/// <summary>
	/// Unity's ! check also treats a destroyed object as missing, so the root is recreated after
	/// destruction; DontDestroyOnLoad keeps it across scenes.
	/// </summary>
	static Transform _poolGameObject;
	public static Transform gameIstantiated
	{
		get
		{
			if (!_poolGameObject)
			{
				_poolGameObject = new GameObject().transform;
				_poolGameObject.name = "GameIstantiated";
				DontDestroyOnLoad(_poolGameObject.gameObject);
			}
			return _poolGameObject;
		}
	}
	/// <summary>
	/// Parent of pooled objects, created lazily and kept across scenes like the live root.
	/// </summary>
	static Transform _poolGameObjectInactive;
	static Transform poolGameObjectInactive
	{
		get
		{
			if (!_poolGameObjectInactive)
			{
				_poolGameObjectInactive = new GameObject().transform;
				_poolGameObjectInactive.name = "Pool";
				DontDestroyOnLoad(_poolGameObjectInactive.gameObject);
			}
			return _poolGameObjectInactive;
		}
	}

	/// <summary>
	/// Instantiates one copy and pools it at once; Pool keys it by the instance's poolPath, or by
	/// its name when poolPath is null.
	/// </summary>
	public static void preload(string name)
	{
		GameObject o = Instantiate(Resources.Load(name)) as GameObject;
		Puppet p = o.GetComponent<Puppet>();

		if (!cache.ContainsKey(name))
		{
			cache[name] = new Stack<GameObject>();
		}

		p.Pool();
	}
	/// <summary>
	/// Skips names already in the cache unless forcePreload is true; for example, preload("x", 3)
	/// on an unseen name pools three copies.
	/// </summary>
	public static void preload(string name, int number, bool forcePreload = false)
	{
		if (cache.ContainsKey(name) && forcePreload == false)
		{
			return;
		}

		while (number-- > 0)
		{
			preload(name);
		}
	}

	/// <summary>
	/// Pops a pooled object when one is available, otherwise loads and instantiates the resource; a
	/// missing asset is logged and null is returned.
	/// </summary>
	public static GameObject instantiate(string name, Vector3 pos)
	{
		GameObject o = null;
		Stack<GameObject> stack;
		if (cache.TryGetValue(name, out stack))
		{
			if (stack.Count > 0)
			{
				o = stack.Pop();
			}
		}
		else
		{
			cache[name] = new Stack<GameObject>();
		}

		// Unity's bool check also counts a pooled object destroyed since pooling as missing, so a
		// fresh one is made.
		if (!o)
		{
			try
			{
				o = Instantiate(Resources.Load(name)) as GameObject;
				o.transform.position = pos;
				o.SendMessage("OnInstantiate", SendMessageOptions.DontRequireReceiver);
			}
			catch
			{
				Debug.LogError("Cannot find asset " + name);
			}
		}
		else
		{
			o.transform.position = pos;
			// Unpool reparents the object, turns colliders and renderers back on and re-runs
			// checkIfActive.
			o.GetComponent<Puppet>().Unpool();
		}

		return o;
	}
	/// <summary>
	/// The default position of -1000 on each axis matches where Pool parks objects.
	/// </summary>
	public static GameObject instantiate(string name)
	{
		return instantiate(name, new Vector3(-1000, -1000, -1000));
	}

	/// <summary>
	/// Keyed by the original's name; unlike the string overload, fresh instances are parented under
	/// gameIstantiated.
	/// </summary>
	public static GameObject instantiate(GameObject original, Vector3 pos)
	{
		GameObject o = null;
		Stack<GameObject> stack;
		string s = original.name;
		if (cache.TryGetValue(s, out stack))
		{
			if (stack.Count > 0)
			{
				o = stack.Pop();
			}
		}
		else
		{
			cache[s] = new Stack<GameObject>();
		}

		if (!o)
		{
			o = Instantiate(original);
			o.transform.position = pos;
			o.transform.parent = gameIstantiated;
			o.SendMessage("OnInstantiate", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			o.transform.position = pos;
			o.GetComponent<Puppet>().Unpool();
		}

		return o;
	}
	public static GameObject instantiate(GameObject original)
	{
		return instantiate(original, new Vector3(-1000, -1000, -1000));
	}

	/// <summary>
	/// The pooled flag makes repeat calls no-ops. Order: reparent, send OnPool, move off-screen,
	/// cancel everything, disable, then switch off colliders, renderers and neverPause behaviours.
	/// </summary>
	public void Pool()
	{
		if (this.pooled)
		{
			return;
		}
		// Without an explicit key, the object's name is used and the puppet is treated as not
		// scene-persistent.
		if (this.poolPath == null)
		{
			this.poolPath = base.name;
			persistScenes = false;
		}
		base.transform.parent = Puppet.poolGameObjectInactive;

		base.SendMessage("OnPool", SendMessageOptions.DontRequireReceiver);

		base.gameObject.transform.position = new Vector3(-1000, -1000, -1000);
		this.CancelEverything();
		base.enabled = false;
		int i = this.colliders.Length;
		while (i-- > 0)
		{
			this.colliders[i].enabled = false;
		}
		i = this.renderers.Length;
		while (i-- > 0)
		{
			this.renderers[i].enabled = false;
		}
		if (this.neverPause != null && this.neverPause.Length > 0)
		{
			i = this.neverPause.Length;
			while (i-- > 0)
			{
				Behaviour behaviour = this.neverPause[i];
				this.enabledComponents[behaviour] = behaviour.enabled;
				behaviour.enabled = false;
			}
		}
		Stack<GameObject> stack;
		if (!Puppet.cache.TryGetValue(poolPath, out stack))
		{
			stack = new Stack<GameObject>();
			Puppet.cache[poolPath] = stack;
		}
		stack.Push(base.gameObject);
		this.pooled = true;
	}
	/// <summary>
	/// Persistent puppets survive scene loads and are pooled at endGameplay; the others are
	/// destroyed then.
	/// </summary>
	void PreparePool(string poolPath)
	{
		this.poolPath = poolPath;
		if (this.persistScenes)
		{
			PuppetMaster.caller.Listen("endGameplay", new Action(this.Pool));
			DontDestroyOnLoad(base.gameObject);
		}
		else
		{
			PuppetMaster.caller.Listen("endGameplay", new Action(this.DestroyMe));
		}
	}
	void DestroyMe()
	{
		Destroy(base.gameObject);
	}

	/// <summary>
	/// Unpools a pooled puppet; otherwise it only re-evaluates whether it should be enabled.
	/// </summary>
	public void UnPoolSpecial()
	{
		if (this.pooled)
		{
			Unpool();
		}
		else
		{
			this.checkIfActive();
		}
	}
	/// <summary>
	/// paused and pooled are cleared before checkIfActive so it can enable the puppet, which runs
	/// OnEnable; OnInstantiate is then sent as for a fresh instance.
	/// </summary>
	void Unpool()
	{
		base.transform.parent = gameIstantiated;
		this.paused = false;
		this.pooled = false;
		this.checkIfActive();
		int i = this.colliders.Length;
		while (i-- > 0)
		{
			this.colliders[i].enabled = true;
		}
		i = this.renderers.Length;
		while (i-- > 0)
		{
			this.renderers[i].enabled = true;
		}
		if (this.neverPause != null && this.neverPause.Length > 0)
		{
			i = this.neverPause.Length;
			while (i-- > 0)
			{
				Behaviour behaviour = this.neverPause[i];
				behaviour.enabled = this.enabledComponents[behaviour];
			}
		}
		base.SendMessage("OnInstantiate", SendMessageOptions.DontRequireReceiver);
	}
	#endregion

	/// <summary>
	/// Nested puppets, including this one, are detached while the arrays are rebuilt so their
	/// components are not collected here; the saved parents are then restored.
	/// </summary>
	public void UpdateBehaviours()
	{
		Puppet[] childPool = base.GetComponentsInChildren<Puppet>();
		if (childPool.Length > 1)
		{
			Dictionary<Puppet, Transform> parents = new Dictionary<Puppet, Transform>();
			Puppet child;
			int i = childPool.Length;

			while (i-- > 0)
			{
				child = childPool[i];
				parents[child] = child.transform.parent;
				child.transform.parent = null;
			}
			UpdateBehavioursInitial();
			i = childPool.Length;
			while (i-- > 0)
			{
				child = childPool[i];
				child.transform.parent = parents[child];
			}
		}
		else
		{
			UpdateBehavioursInitial();
		}
	}
	#region Internals
	public void Pause()
	{
		this.paused = true;
		this.checkIfActive();
	}
	public void Resume()
	{
		this.paused = false;
		this.checkIfActive();
	}

	internal void RemoveDelay(Delay delay)
	{
		this.myDelays.Remove(delay);
	}
	/// <summary>
	/// Example: with activeState Multi, activeStates {Play, Menu} and game state Menu, the loop
	/// finds Menu and enables the puppet.
	/// </summary>
	internal void checkIfActive()
	{
		GameState a = PuppetMaster.gameState;
		if (this.paused || pooled) { base.enabled = false; return; }

		if (this.activeState == GameState.None) { base.enabled = true; }
		else if (this.activeState != GameState.Multi) { base.enabled = a == this.activeState; }
		else
		{
			int i = this.activeStates.Length;
			while (i-- > 0)
			{
				if (this.activeStates[i] == a)
				{
					base.enabled = true;
					return;
				}
			}
			base.enabled = false;
		}
	}

	/// <summary>
	/// Used by Pool; it cancels listeners, tweens, updates and delays, in that order.
	/// </summary>
	internal void CancelEverything()
	{
		CancelListen();
		CancelTween();
		CancelUpdate();
		CancelWaitToDo();
	}
	#endregion
}

/// <summary>
/// Pooled record of one event subscription; its Call wrappers run the action only while the puppet
/// is enabled.
/// </summary>
class ListenObject
{
	public string listen;
	public object action;
	public Puppet pup;

	Caller gameCaller;

	bool withType = false;
	Action cancelTyped;

	static Stack<ListenObject> cache = new Stack<ListenObject>();
	public static ListenObject Get<T>(string listen, Action<T> action, Puppet pup, Caller gameCaller)
	{
		ListenObject listenObject = null;
		if (cache.Count > 0)
		{
			listenObject = cache.Pop();
		}
		else
		{
			listenObject = new ListenObject();
		}

		listenObject.action = action;
		listenObject.listen = listen;
		listenObject.pup = pup;
		listenObject.withType = true;
		listenObject.gameCaller = gameCaller;
		// Registering and cancelling use new delegates for the same instance method, which compare
		// equal; cancelTyped captures T so Delete can remove it later.
		gameCaller.Listen<T>(listen, new Action<T>(listenObject.Call<T>));
		listenObject.cancelTyped = () => gameCaller.CancelListen<T>(listen, new Action<T>(listenObject.Call<T>));
		return listenObject;
	}
	public static ListenObject Get(string listen, object action, Puppet pup, Caller gameCaller)
	{
		ListenObject listenObject = null;
		if (cache.Count > 0)
		{
			listenObject = cache.Pop();
		}
		else
		{
			listenObject = new ListenObject();
		}

		listenObject.action = action;
		listenObject.listen = listen;
		listenObject.pup = pup;
		listenObject.withType = false;
		listenObject.gameCaller = gameCaller;
		gameCaller.Listen(listen, new Action(listenObject.Call));
		return listenObject;
	}

	public void Call<T>(T param)
	{
		if (this.pup.enabled)
		{
			((Action<T>)this.action).Invoke(param);
		}	
	}

	public void Call()
	{
		if (this.pup.enabled && this.action != null)
		{
			((Action)this.action).Invoke();
		}
	}

	internal void Delete()
	{
		// Delete cancels the wrapper that Get registered: the typed Call<T> or the untyped Call.
		if (this.withType)
		{
			this.cancelTyped();
		}
		else
		{
			this.gameCaller.CancelListen(this.listen, new Action(this.Call));
		}
		// gameCaller and action are cleared before the record goes back to the pool, and the next
		// Get overwrites the other fields.
		this.gameCaller = null;
		this.action = null;
		cache.Push(this);
	}
}
/// <summary>
/// Plays its tweens only while both paused and suspended are false. For example, with both true,
/// clearing suspended does nothing, and clearing paused afterwards calls Play.
/// </summary>
class TweenPausedCouple
{
	public Tweener[] tween;
	bool _paused;
	bool _suspended;
	public Tweener master;
	static Stack<TweenPausedCouple> cache = new Stack<TweenPausedCouple>();

	public bool paused
	{
		get { return this._paused; }
		set
		{
			if (value != _paused)
			{
				if (value)
				{
					this.Pause();
				}
				else if (!_suspended)
				{
					this.Play();
				}

				this._paused = value;
			}
		}
	}
	public bool suspended
	{
		get { return this._suspended; }
		set
		{
			if (value != _suspended)
			{
				if (value)
				{
					this.Pause();
				}
				else if (!_paused)
				{
					this.Play();
				}

				this._suspended = value;
			}
		}
	}

	/// <summary>
	/// The flags are set directly, bypassing their setters, and Pause or Play is applied once; a
	/// master that is not playing counts as paused.
	/// </summary>
	public static TweenPausedCouple Get(Tweener[] tween, Tweener master, bool suspended)
	{
		TweenPausedCouple couple = null;
		if (cache.Count > 0)
		{
			couple = cache.Pop();
		}
		else
		{
			couple = new TweenPausedCouple();
		}

		couple.tween = tween;
		couple._paused = !master.IsPlaying();
		couple._suspended = suspended;

		if (couple._paused || couple._suspended)
		{
			couple.Pause();
		}
		else
		{
			couple.Play();
		}

		couple.master = master;

		return couple;
	}

	/// <summary>
	/// Both flags are set first, which pauses the tweens, and the master's OnKill is cleared so
	/// killing does not call back into Puppet.CancelTween.
	/// </summary>
	internal void Kill()
	{
		this.suspended = true;
		this.paused = true;
		this.master.OnKill(null);

		int i = this.tween.Length;
		while (i-- > 0)
		{
			if (this.tween[i] != null)
			{
				this.tween[i].Kill();
			}
		}
	}

	/// <summary>
	/// Null entries in the array are skipped, here and in Play.
	/// </summary>
	void Pause()
	{
		int i = this.tween.Length;
		while (i-- > 0)
		{
			if (this.tween[i] != null)
			{
				this.tween[i].Pause();
			}
		}
	}

	void Play()
	{
		int i = this.tween.Length;
		while (i-- > 0)
		{
			if (this.tween[i] != null)
			{
				this.tween[i].Play();
			}
		}
	}
}
