/*
 * Lets controllers drive a menu: it gathers the buttons under its GameObject, moves the highlight
 * with the left stick and selects with the A button. OnOpen and OnClose turn input on and off,
 * reset the highlight and subscribe to page events through UI.caller. OnOpen also reaches child
 * controls. Input works only while isAllActive holds. That needs the control to be open, the
 * holdback delay to be over, listening to be on, and no blocking page at a lower z. Reactions on
 * the item pause input through Interrupted and restart the delay through ReactionFinished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class UIControl : MonoBehaviour {

#region myFields below
	/// <summary>
	/// Holds the controls that are open. OnOpen adds this control once and OnClose removes it.
	/// </summary>
	internal static List<UIControl> controlled = new List<UIControl>();
	private GameObject myItem;
	private float realInputHoldbackTime; // because this can be changed by the animations
	private bool onHoldback;
	private bool isEnabled;
	/// <summary>
	/// Counts the open blocking pages at a lower z than this control. Input is accepted only while
	/// the count is zero or less.
	/// </summary>
	private int controlQueue;
	private UIButton[] buttons;
	/// <summary>
	/// Holds the buttons that stick navigation searches. A subcategory narrows this set to its
	/// children.
	/// </summary>
	private UIButton[] currentButtons;
	[NonSerialized]
	internal UIButton _theSelectedButton;
	public UIButton selectedButton;
	public bool keepSelectedButton;
	[HideInInspector] public float inputHoldbackTime = 0.2f;
	public bool allowPagesBehind = true;
	[NonSerialized] public bool listening = true;
	/// <summary>
	/// Holds one entry per player: index 0 is player 1, so the four defaults register players 1 to
	/// 4.
	/// </summary>
	[HideInInspector, SerializeField] public bool[] controlSwitch = new bool[] { true, true, true, true };
	public bool grid = true;
	public bool basicControls = true;
#endregion

#region internal methods and events
	void Awake(){
		SetMyItem(gameObject);
		_theSelectedButton = selectedButton;
	}

	void OnOpen(bool instant){
		UI.caller.Listen<UIControl>("openedPage",OnPageOpened); // needs optimization if it's not a good idea
		UI.caller.Listen<UIControl>("closedPage",OnPageClosed); // needs optimization if it's not a good idea

		controlQueue = 0;
		isEnabled = true;
		// Input stays blocked from opening until the holdback coroutine ends.
		onHoldback = true;
		realInputHoldbackTime = inputHoldbackTime;
		currentButtons = buttons;

		BeginHoldbackTime();

		// A page that forbids pages behind it announces itself, so each open control with a higher
		// z counts it and stops taking input.
		if(!allowPagesBehind)
			UI.caller.Call<UIControl>("openedPage",this);

		// With controllers and no remembered selection, the top-left available button is picked,
		// which reorders buttons in place.
		if(_theSelectedButton == null && UI.usesControllers)
			_theSelectedButton = FindHighestLeftestButton();
		selectedButton = _theSelectedButton;
		if(!controlled.Contains(this))
			controlled.Add(this);
		resetButtons();
		// Child controls are opened too, because UpdateBehaviours keeps their buttons out of this
		// control's list.
		UIControl[] childControls = myItem.GetComponentsInChildren<UIControl>();
		int l = childControls.Length;
		while(l-->0){
			UIControl child = childControls[l];
			if(child != this)
				child.OnOpen(instant);
		}
	}

	void OnClose(bool instant){
		UI.caller.CancelListen<UIControl>("openedPage",OnPageOpened); // needs optimization if it's not a good idea
		UI.caller.CancelListen<UIControl>("closedPage",OnPageClosed); // needs optimization if it's not a good idea

		controlQueue = 0;
		isEnabled = false;

		if(!allowPagesBehind)
			UI.caller.Call<UIControl>("closedPage",this);

		interrupted = false;

		if(!keepSelectedButton)
			_theSelectedButton = selectedButton;

		controlled.Remove(this);
	}

	void OnMoveCursor(UnityEngine.Vector2 direction){
		if(grid){
			float absx = Mathf.Abs(direction.x);
			float absy = Mathf.Abs(direction.y);
			// Near-diagonal input is dropped. For example, (0.7, 0.6) differs by only 0.1, while
			// (0.9, 0.3) differs by 0.6 and snaps to (1, 0).
			if(Mathf.Abs(absx-absy) < 0.5f){
				Inputs.CancelLastAxis();
				return;
			}
			bool horizontolly = absx > absy;
			direction = new UnityEngine.Vector2(horizontolly?(direction.x > 0?1:-1):0, horizontolly?0:(direction.y > 0?1:-1));
		}
		direction.Normalize();
		// Navigation moves on from the selected button, so nothing moves until one is selected.
		if(buttons.Length > 0 && _theSelectedButton != null)
			HighlightNextButton(direction);
	}
	void OnSelectButton(){
		if(_theSelectedButton != null && isAllActive)
			_theSelectedButton.Select(false);
	}
	void OnEnable(){
		// Calling OnDisable first drops earlier registrations, so re-enabling does not register
		// the same handlers twice.
		if(basicControls){
			OnDisable();
			unregisters = new List<Action>();
			int l = controlSwitch.Length;
			while(l-->0){
				if(controlSwitch[l]){
					// Declared inside the loop so that each lambda captures its own player number
					// for the matching unregister.
					int player = l+1;
					Inputs.RegisterControl(InputPhase.ButtonDown,ControllerButton.A,player,OnSelectButton);
					Inputs.RegisterControl(InputPhase.AxisRepeat,AxisedControl.LeftStick,player,OnMoveCursor);
					unregisters.Add(()=>Inputs.UnRegisterControl(InputPhase.ButtonDown,ControllerButton.A,player,OnSelectButton));
					unregisters.Add(()=>Inputs.UnRegisterControl(InputPhase.AxisRepeat,AxisedControl.LeftStick,player,OnMoveCursor));
				}
			}
		}
	}
	public void RefreshControls(){
		OnDisable();
		OnEnable();
	}
	void OnDisable(){
		if(unregisters == null)
			return;
		int l = unregisters.Count;
		while(l-->0)
			unregisters[l]();
		unregisters = new List<Action>();
	}
	void Interrupted(){
		// Set while a reaction plays on this item. It blocks input and keeps a pending holdback
		// from releasing it.
		interrupted = onHoldback = true;
	}
	void ReactionFinished(){
		interrupted = false;
		// The wait is 0.2 seconds shorter than configured, so with the default of 0.2 it is zero
		// seconds.
		realInputHoldbackTime = inputHoldbackTime - 0.2f;
		BeginHoldbackTime();
	}

	void BeginHoldbackTime(){
		// StartCoroutine needs an active object, and an interrupted control waits for
		// ReactionFinished instead.
		if(!interrupted && gameObject.activeSelf){
			StartCoroutine(Holdback());
		}
	}

	IEnumerator Holdback(){
		yield return new WaitForSeconds(realInputHoldbackTime);
		if(!interrupted)
			onHoldback = false;
	}

	void OnPageClosed(UIControl obj){
		// Only open controls decrement, which matches OnOpen resetting the counter to zero.
		if(!obj.allowPagesBehind && obj!=this && obj.transform.position.z < this.transform.position.z && isEnabled){
			controlQueue--;
		}
	}
	
	void OnPageOpened(UIControl obj){
		if(!obj.allowPagesBehind && obj!=this && obj.transform.position.z < this.transform.position.z){
			controlQueue++;
		}
	}

	/// Property to check if a control element is receving actie input
	public bool isAllActive{
		get{
			return isEnabled && !onHoldback && listening && controlQueue <= 0;
		}
	}

#endregion

	/// Updates all the references to buttons and behaviours, call only if you've done HIERARCHY or BEHAVIOURS changes in runtime.
	public void UpdateBehaviours(){
		Dictionary<Transform,Transform> listAux = new Dictionary<Transform,Transform>();

		// Nested controls and subcategories are detached so that this search skips the buttons
		// beneath them. The subcategories themselves are then added as buttons.
		UIControl[] childControls = myItem.GetComponentsInChildren<UIControl>();
		UIControlSubcategory[] childSubgroups = myItem.GetComponentsInChildren<UIControlSubcategory>();
		int l = childControls.Length;
		while(l-->0){
			if(childControls[l] != this){
				listAux[childControls[l].transform] = childControls[l].transform.parent;
				childControls[l].transform.parent = null;
			}
		}
		l = childSubgroups.Length;
		while(l-->0){
			UIControlSubcategory btn = childSubgroups[l];
			listAux[btn.transform] = btn.transform.parent;
			btn.transform.parent = null;
		}
		List<UIButton> list = new List<UIButton>(childSubgroups);
		list.AddRange(myItem.GetComponentsInChildren<UIButton>());

		buttons = list.ToArray();
		l = buttons.Length;
		while(l-->0)
			buttons[l].SetMyControl(this);
		if(listAux.Count > 0){
			l = childControls.Length;
			while(l-->0)
				if(childControls[l]!= this)
					childControls[l].transform.parent = listAux[childControls[l].transform];

			l = childSubgroups.Length;
			while(l-->0)
				childSubgroups[l].transform.parent = listAux[childSubgroups[l].transform];
		}
		updated = true;
	}

	private bool updated, interrupted;
	private List<Action> unregisters;

	private void HighlightNextButton(Vector2 direction){
		// Candidates are available buttons other than the selection that lie within the
		// direction's cone: a dot product above 0.1 on a grid, above 0.5 otherwise.
		UIButton[] goodOnes = System.Array.FindAll(currentButtons, (x => GoodButtons (x,direction)));
		if(goodOnes.Length == 0){
			// When nothing in a subcategory's set fits, the search is repeated once over all
			// buttons.
			if(currentButtons != buttons){
				currentButtons = buttons;
				HighlightNextButton(direction);
			}
			return;
		}

		Array.Sort(goodOnes, (x,y)=> SortGoodButtons(x,y,direction));

		UIButton choosen = goodOnes[0];
		
		_theSelectedButton = choosen;
		choosen.Highlight(false);
	}

	private int SortGoodButtons(UIButton x, UIButton y, Vector2 direction){
		if(x == y)
			return 0;
		// The positions become Vector2, so z is ignored. Offsets are measured from the current
		// selection.
		Vector2 vecx = x.transform.position - _theSelectedButton.transform.position;
		Vector2 vecy = y.transform.position - _theSelectedButton.transform.position;

		float dotx = Vector2.Dot(direction, vecx.normalized);
		float doty = Vector2.Dot(direction, vecy.normalized);
		// This is positive when y points more along the direction, which sorts x after y, so
		// better-aligned buttons come first.
		float dot = doty - dotx;

		// Horizontal offsets count three quarters, which favours buttons to the side over ones
		// equally far up or down.
		vecx.x = vecx.x * .75f;
		vecy.x = vecy.x * .75f;

		float a = vecx.magnitude;
		float b = vecy.magnitude;
		float distanceRatio = a / b;

		// When alignment is close or one button is more than twice as far, the nearer one wins.
		// For example, distances 1 and 3 give a ratio of 0.33, so x sorts first.
		if(Mathf.Abs(dot) < (grid?0.4f:0.2f) || distanceRatio < 0.5f || distanceRatio > 2){
			return (distanceRatio > 1)?1:-1;
		}
		return (int)(dot * 1000);
	}
	private bool GoodButtons(UIButton button, Vector2 direction){
		if(button == _theSelectedButton)
			return false;
		Vector2 vec = button.transform.position - _theSelectedButton.transform.position;
		return button.available && Vector2.Dot(direction,vec.normalized) > (grid?0.1f:0.5f);
	}

	private UIButton FindHighestLeftestButton(){
		Array.Sort(buttons, leftestHighest);
		if(buttons.Length == 0)
			return null;
		return buttons[0];
	}

	private int leftestHighest(UIButton x, UIButton y){
		// The score is 30·y − 10·x, minus 999999999 when the button is unavailable, and higher
		// scores sort first. So (0,1), scoring 30, beats (−2,0), scoring 20.
		return (int)((y.transform.position.x * -10 + y.transform.position.y * 30 - (y.available?0:999999999)) - (x.transform.position.x * -10 + x.transform.position.y * 30 - (x.available?0:999999999)));
	}

	private void resetButtons(){
		if(_theSelectedButton != null){
			_theSelectedButton.Highlight(true);
		}else{
			int l = buttons.Length;
			while(l-->0)
				buttons[l].UnHighlight(true);
		}
	}

	public void SetMyItem(GameObject obj){
		myItem = obj;
		UpdateBehaviours();
	}

	/// <summary>
	/// Called by UIControlSubcategory.Highlight to limit navigation to that subcategory's children.
	/// </summary>
	internal void SetNewSetOfButtons(UIButton[] btns){
		currentButtons = btns;
	}
}
