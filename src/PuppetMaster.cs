using UnityEngine;
using System.Collections.Generic;

using DG.Tweening; 

/// <summary>
///  Puppet master is a class representing a system of one or multiple <see cref="Puppet"/> elements (i.e. timers with the ability to delay, loop, tween and perform custom actions). This class is responsible for running an execution of all registered puppets. <br/><br/>
///  Additionally this class performs the role of a static instance of <see cref="Puppet"/> for puppets created directly within PuppetMaster class. It's main use is for binding actions to GameState (which is a flag connecting some puppets <see cref="Puppet.activeState"/> and indirectly cleaning them). The proper use of this class is related to it's meaning as a 'master' class responsible for maintainment of <see cref="Puppet">puppet</see> class.
/// </summary>
public class PuppetMaster : MonoBehaviour
{
	/// <summary>
	/// Static instance of this class. This class, due to being a <see cref="MonoBehaviour"/>, was not created in a generic fashion as to stop it from becoming a class used throughout the entire game. 
	/// </summary>
	internal static PuppetMaster instance;

	/// <summary>
	/// A list of main updating tasks responsible for update calls (when there is no other update loop called for the frame) <br/><br/>
	/// A list of tasks waiting to be executed.
	/// </summary>
	List<PuppetAction> tasks = new List<PuppetAction>();
	
	/// <summary>
	/// A list of main updating tasks responsible for <see cref="FixedUpdate"/> calls <br/><br/>
	/// A list of tasks waiting to be executed.
	/// </summary>
	List<PuppetAction> tasksFix = new List<PuppetAction>();

	/// <summary>
	/// A list of main updating tasks responsible for <see cref="LateUpdate"/> calls <br/><br/>
	/// A list of tasks waiting to be executed.
	/// </summary>
	List<PuppetAction> tasksLate = new List<PuppetAction>();

	/// <summary>
	/// A list of newly added main updating tasks responsible for update calls (when there is no other update loop called for the frame) <br/><br/>
	/// A list of tasks waiting to be executed.
	/// </summary>
	List<PuppetAction> addedTasks = new List<PuppetAction>();

	/// <summary>
	/// A list of newly added main updating tasks responsible for update calls (when there is no other update loop called for the frame) <br/><br/>
	/// A list of tasks waiting to be executed.
	/// </summary>
	List<PuppetAction> addedAddedTasks = new List<PuppetAction>();

	/// <summary>
	/// Current update phase serving as a hack to add new tasks to the execution list even when the execution is active. Also used to determine to which list added task should be of Main list (when we are in an update phase) of a new tasks (when we are outside update phase). <br/><br/> 
	/// A phase determining when are the tasks executed (e.g. when is a method within executed).
	/// </summary>
	UpdatePhase updatePhase = UpdatePhase.None;

	/// <summary>
	/// Running count of PuppetAction objects newly built by PuppetAction.Get; recycled ones do not
	/// advance it.
	/// </summary>
	public static int index = 0;

	/// <summary>
	/// A cache registry Static puppets responsible for when they won't  persists after game mode is changed (e.g. we change from Play state to Pause state). 
	/// </summary>
	static Dictionary<GameState, Puppet> staticPuppets = new Dictionary<GameState, Puppet>();
	/// <summary>
	/// Puppets keyed by the name given to SetStaticPuppet, kept apart from the GameState-keyed ones
	/// above.
	/// </summary>
	static Dictionary<string, Puppet> staticPuppetsString = new Dictionary<string, Puppet>();
	/// <summary>
	/// Puppets destroyed by the next CycleGameplay; SetPersistCycles and SetStaticPuppet add or
	/// remove entries and never list one twice.
	/// </summary>
	static List<Puppet> deleteThese = new List<Puppet>();
	
	/// <summary>
	/// A semi-static class representing a static caller containing all allocated <see cref="Caller"/> elements (indirectly, due to the nature of each pup instance being able to allocate classes). This caller is used to clear the scene of all the puppets (fore example when we change from a single level to another). <br/><br/>
	/// </summary>
	static Caller _caller = new Caller();
	/// <summary>
	/// A combined caller containing only callers registered in the structure of puppets connected to a main game state management. E.g. when we change from a Play state to Pause state.
	/// </summary>
	static Caller _gameCaller = new Caller();
	/// <summary>
	/// A currently registered game state of the game.
	/// </summary>
	static GameState _gameState = GameState.Play;

	/// <summary>
	/// A setting determining wchich of the logs about static puppets we want to receive. Outdated.
	/// </summary>
	public static bool debug = false;
	/// <summary>
	/// Publicly available <see cref="PuppetMaster._caller">_caller</see> semi-static class containing all allocated <see cref="Caller"/> elements (indirectly, due to the nature of each pup instance being able to allocate classes). The use of this class determines what objects we should destroy when we reset the scene or go from level to level. 
	/// </summary>
	public static Caller caller { 
		get { 
			return _caller; }
	}


	/// <summary>
	/// Publicly available <see cref="PuppetMaster._gameCaller">gameCaller</see> semi-static class containing all allocated <see cref="Caller"/> elements responsible for resetting of game elements per game state change.
	/// </summary>
	public static Caller gameCaller {
		get {
			return _gameCaller; }
	}

	// static interface:
	public static void CancelWaitToDo(string tag, GameState activeState = GameState.Play)
	{
		// Every static helper below creates the puppet for activeState on first use, so cancelling
		// or pausing a state that was never used still builds its GameObject.
		var pup = GetStaticPuppet(activeState);
		pup.CancelWaitToDo(tag);
	}

	public static void WaitToDo(System.Action action, int time, string tag = null, GameState activeState = GameState.Play, int priority = 0, UpdatePhase phase = UpdatePhase.Update)
	{
		var pup = GetStaticPuppet(activeState);
		pup.WaitToDo(action, time, tag, phase, priority);
	}

	public static void SetUpdate(System.Action action, string tag, GameState activeState = GameState.Play, int priority = 0, UpdatePhase phase = UpdatePhase.Update)
	{
		var pup = GetStaticPuppet(activeState);
		pup.SetUpdate(action, tag, phase, priority);
	}

	public static Tweener Tween(string tag, Tweener tween, GameState activeState = GameState.Play)
	{
		var pup = GetStaticPuppet(activeState);
		pup.Tween(tag, tween);
		// Returns the same tween so the caller can keep chaining DOTween settings on it.
		return tween;
	}

	public static void TweenGroup(string tag, GameState activeState = GameState.Play, params Tweener[] tweens)
	{
		var pup = GetStaticPuppet(activeState);
		pup.Tween(tag, tweens);
	}

	public static void CancelTween(string tag, GameState activeState = GameState.Play)
	{
		var pup = GetStaticPuppet(activeState);
		pup.CancelTween(tag);
	}

	public static void PauseTween(string tag, GameState activeState = GameState.Play)
	{
		var pup = GetStaticPuppet(activeState);
		pup.PauseTween(tag);
	}

	public static void UnPauseTween(string tag, GameState activeState = GameState.Play)
	{
		var pup = GetStaticPuppet(activeState);
		pup.UnPauseTween(tag);
	}

	/// <summary>
	/// Returns a Static <see cref="Puppet"/> instance for a given <see cref="GameState"/> represented by an enum. Static puppets are a type of puppets structured semi-globally meaning they are structured within <see cref="PuppetMaster"/> element, but connected per specified GameState state. Since this method creates a game object as a child of this game object it is important we instantiate this class with a caution.
	/// </summary>
	/// <param name="activeState">Value of <see cref="GameState"/> determining in which states, in which the game element will exist as long as the element is instantiated. We do not require persistance between those states, since this property ensures that static create puppet will be discarded when the values aren't met. <see cref="Puppet.checkIfActive()"/> and <see cref="GameState"/></param> 
	/// <returns>A static puppet instance in which we can store all our timers, reactions and effects.</returns> 
	public static Puppet GetStaticPuppet(GameState activeState)
	{
		Puppet pup;
		// The == null test also catches a puppet whose GameObject Unity has already destroyed, for
		// example by CycleGameplay, so a fresh one is built in its place.
		if(!staticPuppets.TryGetValue(activeState, out pup) || pup == null)
		{
			GameObject obj = new GameObject(activeState.ToString() + " static puppet");

			staticPuppets[activeState] = pup = obj.AddComponent<Puppet>();

			// Needs Awake to have set instance first; before that this line throws a
			// NullReferenceException.
			obj.transform.parent = instance.transform;
			DontDestroyOnLoad(obj);

			pup.activeState = activeState;
			pup.checkIfActive();
		}

		return pup;
	}

	/// <summary>
	/// toggles persistence between gameplays (or cycles) of a static puppet identified by a GameState enum value.
	/// </summary>
	/// <param name="persistCycles">If a supplied parameter of this value is set to false, in the next instance of <c>CycleGameplay</c> method, the puppet will be deleted. This allows us dispose all actions within the puppet even if we've neglected to do so.</param>
	public static void SetPersistCycles(GameState activeState, bool persistCycles)
	{
		Puppet pup;
		if(staticPuppets.TryGetValue(activeState, out pup) && pup != null)
		{
			if(!persistCycles)
			{
				if(!deleteThese.Contains(pup))
					deleteThese.Add(pup);
			}
			else
			{
				if(deleteThese.Contains(pup))
					deleteThese.Remove(pup);
			}
		}

	}

	/// <summary>
	/// Returns previously instantiated Static <see cref="Puppet"/> instance registered under a given name. 
	/// </summary>
	/// <param name="name">Name under which the static puppet was previously set with <see cref="SetStaticPuppet"/>.</param> 
	/// <returns>A static puppet instance in which we can store all our timers, reactions and effects.</returns> 
	public static Puppet GetStaticPuppet(string name)
	{
		Puppet pup = null;
		// The indexer throws KeyNotFoundException for a name never passed to SetStaticPuppet. One
		// destroyed by CycleGameplay is built again for the same states.
		pup = staticPuppetsString[name];
		if (pup == null)
			pup = SetStaticPuppet(name, false, pup.activeStates);

		return pup;
	}

	/// <summary>
	/// Returns a Static <see cref="Puppet"/> instance registered under a given name, creating it for the supplied <see cref="GameState"/> values when it does not exist yet. 
	/// </summary>
	/// <param name="name">Name under which the static puppet is registered.</param> 
	/// <returns>A static puppet instance in which we can store all our timers, reactions and effects.</returns> 
	public static Puppet SetStaticPuppet(string name, bool persistCycles, params GameState[] states)
	{
		Puppet pup = null;
		// An existing puppet is returned as it is: states are only read when it is created, but
		// persistCycles is applied on every call.
		if(!staticPuppetsString.TryGetValue(name, out pup) || pup == null)
		{
			// With no states nothing is created or registered and null is returned.
			if(states.Length == 0)
			{
				Debug.LogError("No state set");
				return null;
			}

			GameObject obj = new GameObject(name + " static puppet");

			obj.transform.parent = instance.transform;
			DontDestroyOnLoad(obj);

			staticPuppetsString[name] = pup = obj.AddComponent<Puppet>();

			// Every list that reaches here, even a single state, is stored as GameState.Multi with
			// the array kept as given.
			if(states.Length > 0)
			{
				pup.activeState = GameState.Multi;
				pup.activeStates = states;
			}
			else
				pup.activeState = states[0];
			
			pup.checkIfActive();
		}

		// Same rule as SetPersistCycles: false queues the puppet for destruction at the next
		// CycleGameplay, true takes it back off.
		if(!persistCycles)
		{
			if(!deleteThese.Contains(pup))
				deleteThese.Add(pup);
		}
		else
		{
			if(deleteThese.Contains(pup))
				deleteThese.Remove(pup);
		}

		return pup;
	}

	/// <summary>
	/// Environmental variable determining in which gameplay are we in: Play or when player has died. <br/><br/>
	/// An old property used as a sanity check.
	/// </summary>
	public static GameState gameState {
		get {
			return _gameState;
		} 
		set {
			if(_gameState != value)// if change ensue we call the method
			{
				_gameState = value;
				// Setting the value it already has does not fire "changeGameState".
				caller.Call("changeGameState");
			}
		}
	}

	void Awake()
	{
		// Must run before any static helper, AddTask, or pause or suspend change, since all of
		// them go through instance.
		instance = this;
		// Kept across scene loads, so the static puppets parented under it survive as well.
		DontDestroyOnLoad(gameObject);
	}

	void Update()
	{
		// The phase is set before running so AddTask sends actions of this same phase to
		// addedTasks instead of the list being walked.
		updatePhase = UpdatePhase.Update;
		updateComplete(tasks);
	}

	void FixedUpdate()
	{
		updatePhase = UpdatePhase.Fixed;
		updateComplete(tasksFix);
	}

	void LateUpdate()
	{
		updatePhase = UpdatePhase.Late;
		updateComplete(tasksLate);
	}

	/// <summary>
	/// Runs one loop's list, then up to five rounds of actions queued during it, all in the same
	/// frame. Each round runs only the new actions, which may queue more, then merges those still
	/// running into the phase list in order. What is still queued after five rounds waits there for
	/// the next frame.
	/// </summary>
	void updateComplete(List<PuppetAction> updates)
	{
		if(debug)
		{
			debug = true;
		}
		update(updates);
		int i = 0;
		while(addedTasks.Count > 0 && i++ < 5)
		{
			// The copy is what runs this round; actions it queues go to the emptied addedTasks, and
			// one that ends in this round never reaches the phase list.
			addedAddedTasks.AddRange(addedTasks);
			addedTasks.Clear();
			update(addedAddedTasks);
			AddTasks(addedAddedTasks);
		}
		AddTasks(addedTasks);
		// After five rounds i is already 5, so the warning also shows when the fifth round left
		// nothing queued.
		if (i >= 5)
		{
			Debug.LogWarning("Possible recursion in update " + updatePhase);
		}

		// Back to None so actions added between loops go straight into their phase list.
		updatePhase = UpdatePhase.None;
	}

	/// <summary>
	/// Walks from the end so RemoveAt skips nothing. Lists are sorted by ascending order, so the
	/// highest order runs first. An action that cannot run (paused, suspended or destroyed) is
	/// dropped and marked isOut, and a destroyed one still listed is pooled here.
	/// </summary>
	void update(List<PuppetAction> updates)
	{
		int i = updates.Count;
		while(i-- > 0)
		{
			PuppetAction pa = updates[i];
			pa.Exec();
			if(!pa.canExec)
			{
				// The isOut check skips actions that Destroy has already pooled.
				if(pa.destroyed && !pa.isOut)
					pa.Recycle();
				pa.isOut = true;
				updates.RemoveAt(i);
			}
		}
	}

	internal void AddTask(PuppetAction task)
	{
		List<PuppetAction> toList = null;
		// An action of the phase being run goes to addedTasks so the list being walked is not
		// changed; updateComplete runs it later in the same phase.
		if (task.phase != updatePhase)
		{
			switch (task.phase)
			{
				case UpdatePhase.Update:
					toList = tasks;
					break;
				case UpdatePhase.Fixed:
					toList = tasksFix;
					break;
				case UpdatePhase.Late:
					toList = tasksLate;
					break;				
			}
		}
		else
		{
			toList = addedTasks;
		}

		int indx = GetTaskIndex(toList, task);

		toList.Insert(indx, task);
	}

	/// <summary>
	/// Returns where to insert task to keep the list sorted by ascending order: just before the
	/// first entry with an equal or higher order, so equal orders run oldest first. The scan starts
	/// after startingInt and jumps by Count/10, then /10 again, down to 1. Example: 250 entries are
	/// scanned by 25, then 2, then 1; under 100 entries the scan is mostly step 1.
	/// </summary>
	int GetTaskIndex(List<PuppetAction> tasks, PuppetAction task, int startingInt = -1)
	{
		int o = task.order;
		int c = tasks.Count;
		int step = Mathf.Max(10, c);
		int i = startingInt;

		while(step > 1)
		{
			step /= 10;
			if (step < 1)
				step = 1;

			while(i < c-step)
			{
				i += step;
				if(tasks[i].order >= o)
				{
					i -= step;
					break;
				}
			}
		}

		// Keeps the result within 0..Count, the range List.Insert accepts.
		if(++i > c)
		{
			i = c;
		}

		return i;
	}

	/// <summary>
	/// Merges a list already sorted by order into the list of the running phase, then empties the
	/// source. Each search starts at the last insert point, so later entries never rescan the
	/// front.
	/// </summary>
	void AddTasks(List<PuppetAction> tasksO)
	{
		List<PuppetAction> toList = null;
		switch (updatePhase)
		{
			case UpdatePhase.Update:
				toList = tasks;
				break;
			case UpdatePhase.Fixed:
				toList = tasksFix;
				break;
			case UpdatePhase.Late:
				toList = tasksLate;
				break;
		}

		int i = -1, indx = -1, iCount = tasksO.Count;

		while (++i < iCount)
		{
			PuppetAction pa = tasksO[i];

			// Depends on tasksO being sorted ascending, which AddTask keeps true for addedTasks.
			indx = GetTaskIndex(toList, pa, indx);

			toList.Insert(indx, pa);
		}
		tasksO.Clear();
	}

	public static void Clear(GameState state)
	{	
		// Creates the state's puppet if it does not exist yet, only to cancel it.
		var pup = GetStaticPuppet(state);
		pup.CancelEverything();
	}

	/// <summary>
	/// Ends a round: cancels everything in the Play and PlayAlternative puppets, destroys the
	/// puppets not marked to persist, then calls "endGameplay" on gameCaller and caller. Unity
	/// destroys the objects at the end of the frame, and GetStaticPuppet rebuilds any that are
	/// asked for again.
	/// </summary>
	public static void CycleGameplay()
	{
		Clear(GameState.Play);
		Clear(GameState.PlayAlternative);
		int i = deleteThese.Count;
		while (i-- > 0)
		{
			Destroy(deleteThese[i].gameObject);
		}
		deleteThese.Clear();

		if(gameCaller != null)
		{
			gameCaller.Call("endGameplay");
			// Only gameCaller is destroyed after its call; caller is called but kept.
			gameCaller.Destroy();
		}

		caller.Call("endGameplay");
	}
}
