/*
 * Runs a one-shot finish callback when reactions report completion, and records interruptions.
 */
using UnityEngine;
using System;

public class UIReacting : UIItem {
	protected Action onFinishCallback;
	protected bool interrupted;
	private void ReactionFinished(){
		if(onFinishCallback != null){
			// Cleared before calling, so a callback that sets a new one keeps it.
			var call = onFinishCallback;
			onFinishCallback = null;
			call();
		}
	}
	private void Interrupted(){
		interrupted = true;
	}
}
