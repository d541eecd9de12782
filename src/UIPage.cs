/*
 * A grouped page that activates, moves and notifies its components on Open and Close. A close
 * whose reactions signal Interrupted waits for ReactionFinished before deactivating. Otherwise it
 * deactivates at once.
 */
using UnityEngine;

public class UIPage : UIGrouped {
	private bool _isOpen = false;
	public bool isOpen { get { return _isOpen; } }
	private Vector3 initPos;
	protected override void Awake(){
		base.Awake();
		initPos = transform.localPosition;
		// Marked open first so that the forced close is not skipped.
		_isOpen = true;
		Close(true,true);
	}
	
	internal void Open(bool openGroup, bool instant = false, bool openAnyway = false){
		if(_isOpen && !openAnyway)
			return;
		_isOpen = true;
		gameObject.SetActive(true);
		if(GetComponent<Puppet>())
			GetComponent<Puppet>().UnPoolSpecial();
		Transform parent = null;
		onFinishCallback = OpenFinished;
		// Inside an inactive parent, the page is moved to the root so that it is active for the
		// message, and the open becomes instant.
		if(!gameObject.activeInHierarchy){
			parent = this.transform.parent;
			this.transform.parent = null;
			instant = true;
		}
		transform.localPosition = initPos;
		SendMessage("OnOpen", instant, SendMessageOptions.DontRequireReceiver);
		if(parent != null)
			transform.parent = parent;

		if(!openGroup)
			GroupSelectMe(!gameObject.activeInHierarchy);
	}

	private void OpenFinished(){
		onFinishCallback = null;
		SendMessage("OnOpenFinished", SendMessageOptions.DontRequireReceiver);
	}

	public void Open(bool instant = false, bool openAnyway = false){
		Open(false, instant,openAnyway);
	}
	public void Close(bool instant = false, bool noReaction = false){
		if(!_isOpen && (!instant || !gameObject.activeSelf))
			return;
		Transform parent = null;
		if(!gameObject.activeInHierarchy){
			parent = this.transform.parent;
			this.transform.parent = null;
			instant = true;
		}
		gameObject.SetActive(true);
		interrupted = false;
		if(!noReaction)
			SendMessage("OnClose", instant, SendMessageOptions.DontRequireReceiver);
		// When no reaction interrupted during OnClose, nothing will call back later, so the close
		// finishes now.
		if(!interrupted)
			instant = true;
		_isOpen = false;
		if(instant){
			if(!noReaction)
				CloseFinish();
			else
				gameObject.SetActive(false);
		}else{
			onFinishCallback = CloseFinish;
		}

		if(parent != null)
			transform.parent = parent;
	}
	private void CloseFinish(){
		gameObject.SetActive(false);
	}

	protected override void UnGroupSelect(bool instant = false){
		Close(instant);
	}
}
