/*
 * Setting target passes the given item through SetMyItem to every UIReaction, UIControl and
 * UIControlReaction on this object; there is no getter.
 */
using UnityEngine;

public class UIClassModel : MonoBehaviour {

	public GameObject target{
		set{

			UIReaction[] uiReaction = GetComponents<UIReaction>();
			int i = uiReaction.Length;
			while(i-- > 0){
				uiReaction[i].SetMyItem(value);
			}

			UIControl[] uiControl = GetComponents<UIControl>();
			i = uiControl.Length;
			while(i-- > 0){
				uiControl[i].SetMyItem(value);
			}

			UIControlReaction[] uiControlReaction = GetComponents<UIControlReaction>();
			i = uiControlReaction.Length;
			while(i-- > 0){
				uiControlReaction[i].SetMyItem(value);
			}

		}
	}

}
