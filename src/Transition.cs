/*
 * Stores an action and opens this page; when OnOpenFinished runs, it calls the action and closes
 * the page again.
 */
using UnityEngine;
using System;

public class Transition : UIPage {

	private Action transitAction;

	public void TransitTo(Action act){
		transitAction = act;
		Open(false, false);
	}


	private void OnOpenFinished(){
		transitAction();
		Close(false, false);
	}
}
