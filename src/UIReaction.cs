/*
 * Plays tweened reactions when the item receives OnHighlight, OnSelect, OnOpen or their reverse
 * messages, as chosen by trigger. Subclasses build the tween in OnCalled. For bilateral triggers,
 * the reverse message plays that same tween backwards. Starting a reaction sends Interrupted to
 * myItem, and once no reaction on this GameObject is still running, ReactionFinished follows.
 * UIControl and UIPage use those messages to block input and to finish closing.
 */
using UnityEngine;
using DG.Tweening;

public enum ReactionTrigger{
	None = 0,
	Highlight = 1,
	UnHighlight = 2,
	HighlightUnHighlight = 3,
	Select = 4,
	UnSelect = 5,
	SelectUnselect = 6,
	Open = 7,
	Close = 8,
	OpenClose = 9,
}

public class UIReaction : MonoBehaviour {
	public ReactionTrigger trigger;
	protected GameObject myItem;
	protected Tweener tween;
	private bool playing; // this is to know if it was on play before going disabled
	protected bool reacting, interrupt = true;
	protected virtual void Awake () {
		// myItem is left unset here when a UIClassModel component is present.
		if(myItem == null && GetComponent<UIClassModel>() == null)
			SetMyItem(gameObject);
	}

	protected virtual void OnCalled(bool instant){}

	private bool isBilateral {
		get { return trigger == ReactionTrigger.HighlightUnHighlight || trigger == ReactionTrigger.OpenClose || trigger == ReactionTrigger.SelectUnselect; }
	}

	private void OnCalledWrapped(bool instant){
		CancelMyPeers();
		reacting = true;
		// An existing tween is resumed rather than rebuilt.
		if(tween != null){
			tween.PlayForward();
			tween.OnComplete(OnComplete);
		}else{
			OnCalled(instant);
			if(tween != null){
				tween.OnComplete(OnComplete);
				if(instant)
					tween.Complete();
			}
		}
	}
	private void OnCalledReverseWrapped(bool instant){
		CancelMyPeers();
		reacting = true;
		if(tween != null){
			tween.PlayBackwards();
			tween.OnRewind(OnComplete);
		}else{
			// With no tween yet, OnCalled builds one. An instant reverse rewinds and discards it,
			// while an animated reverse starts from the end and plays backwards.
			OnCalled(instant);
			if(tween != null){
				tween.OnRewind(OnComplete);
				if(instant){
					tween.Rewind(true);
					tween.Kill();
					tween = null;
				}else{
					tween.Goto(tween.Duration(true) - .02f); //it's a woraround for a dotween bug when playbackwards
					tween.PlayBackwards();
				}
			}else{
				// A reaction that builds no tween handles the reverse in OnUnCalled.
				OnUnCalled(instant);
			}
		}
	}

	protected virtual void OnUnCalled(bool instant){}

	private void CancelMyPeers(){
		UIReaction[] reactions = GetComponents<UIReaction>();
		int l = reactions.Length;
		System.Type myself = GetType();
		while(l-->0){
			UIReaction reaction = reactions[l];
			// Same-type reactions are stopped. A one-way reaction also kills its own tween, so
			// OnCalled builds a fresh one, while a bilateral one keeps its own tween to reverse
			// it.
			if(myself == reaction.GetType() && (!isBilateral || reaction != this)) // is it bilateral?
				reaction.KillCall();
		}
	}

	private void KillCall(){
		if(tween != null){
			tween.OnComplete(null);
			tween.Kill();
			tween = null;
			reacting = false;
		}
	}

	protected virtual void EndCall(){
		if(tween != null){
			// The callback is removed first, so a forced finish sends no ReactionFinished.
			tween.OnComplete(null);
			tween.Complete();
			tween = null;
			reacting = false;
		}
	}

	protected void OnComplete(){
		reacting = false;
		UIReaction[] reactions = GetComponents<UIReaction>();
		bool finished = true;
		int l = reactions.Length;
		while(l-->0){
			if(reactions[l].reacting){
				finished = false;
				break;
			}
		}
		if(finished)
			myItem.SendMessage("ReactionFinished",SendMessageOptions.DontRequireReceiver);
		tween = null;
	}

#region inputCalls
	void OnHighlight(bool instant){
		if(trigger == ReactionTrigger.UnHighlight){
			// A running unhighlight tween jumps to its end when highlighting starts again.
			EndCall();
		}
		if(trigger == ReactionTrigger.Highlight || trigger == ReactionTrigger.HighlightUnHighlight){
			OnCalledWrapped(instant);
			InterruptIfNeeded();
		}
	}
	void OnUnHighlight(bool instant){
		if(trigger == ReactionTrigger.UnHighlight || trigger == ReactionTrigger.HighlightUnHighlight){
			if(trigger == ReactionTrigger.UnHighlight){
				OnCalledWrapped(instant);
			}else{
				OnCalledReverseWrapped(instant);
			}
			InterruptIfNeeded();
		}
	}
	void OnSelect(bool instant){
		// With no trigger, the reaction still runs on select.
		if(trigger == ReactionTrigger.None || trigger == ReactionTrigger.Select || trigger == ReactionTrigger.SelectUnselect){
			OnCalledWrapped(instant);
			InterruptIfNeeded();
		}
	}
	void OnUnSelect(bool instant){
		if(trigger == ReactionTrigger.UnSelect || trigger == ReactionTrigger.SelectUnselect){
			if(trigger == ReactionTrigger.UnSelect){
				OnCalledWrapped(instant);
			}else{
				OnCalledReverseWrapped(instant);
			}
			InterruptIfNeeded();
		}
	}
	void OnOpen(bool instant){
		if(trigger == ReactionTrigger.Open || trigger == ReactionTrigger.OpenClose){
			OnCalledWrapped(instant);
			InterruptIfNeeded();
		}
	}
	void OnClose(bool instant){
		if(trigger == ReactionTrigger.Close || trigger == ReactionTrigger.OpenClose){
			if(trigger == ReactionTrigger.Close){
				OnCalledWrapped(instant);
			}else{
				OnCalledReverseWrapped(instant);
			}
			InterruptIfNeeded();
		}
	}
	private void InterruptIfNeeded(){
		if(interrupt)
			myItem.SendMessage("Interrupted", SendMessageOptions.DontRequireReceiver);
	}
#endregion

	public virtual void SetMyItem(GameObject obj){
		myItem = obj;
	}

	void OnDisable(){
		if(tween == null)
			return;
		// The playing state is remembered so that only a tween that was running resumes when the
		// component is enabled again.
		playing = tween.IsPlaying();
		tween.Pause();
	}
	void OnEnable(){
		if(tween == null)
			return;
		if(playing)
			tween.Play();
	}
}
