/*
 * Keeps items in named groups where one member is selected at a time. UI.instance.groups lists
 * member names per group, groupsBt holds the non-page members, and groupSelected records the
 * current pick. GroupSelectMe deselects the previous pick through UnGroupSelect, which UIPage
 * turns into Close.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class UIGrouped : UIReacting {
	private List<string> myGroup;
	private List<UIGrouped> myGroupBt;

	public string group = string.Empty;
	private static Dictionary<string, UIGrouped> groupSelected = new Dictionary<string, UIGrouped>();
	private static Dictionary<string, List<UIGrouped>> groupsBt = new Dictionary<string, List<UIGrouped>>();
	
	protected override void Awake(){
		RegisterToGroup(group);
		base.Awake();
	}
	
	public static void SelectThis(UIGrouped item){
		item.GroupSelectMe();
	}
	
	internal void GroupSelectMe(bool instant = false){
		// Items with an empty group never got a list, so they skip group selection.
		if(myGroup == null)
			return;
		UIGrouped selected;
		groupSelected.TryGetValue(group, out selected);
		if(selected == this){
			return;
		}
		// An instant select deselects every other member rather than only the recorded one. Pages
		// are looked up by name and other items come from groupsBt.
		if(instant){
			if(this is UIPage){
				int l = myGroup.Count;
				while(l-->0){
					string str = myGroup[l];
					if(str != name){
						UIGrouped gbt = UI.Get(str,false) as UIGrouped;
						if(gbt != null)
							gbt.UnGroupSelect(instant);
					}
				}
			}else{
				List<UIGrouped> groupBt = groupsBt[group];
				int l = groupBt.Count;
				while(l-->0){
					UIGrouped gbt = groupBt[l];
					if(gbt != this)
						gbt.UnGroupSelect(instant);
				}
			}
		}else if(selected != null)
			selected.UnGroupSelect(instant);
		groupSelected[group] = this;
	}
	
	protected virtual void UnGroupSelect(bool instant = false){
	}
	
	internal void RegisterToGroup(string str = ""){
		if(myGroup != null)
			UnregisterToGroup();
		group = str;
		if(string.IsNullOrEmpty(group))
			return;
		// Membership is kept by name, so two items sharing a name share one entry.
		if(!UI.instance.groups.TryGetValue(group, out myGroup)){
			myGroup = new List<string>();
			UI.instance.groups.Add(group, myGroup);
			groupSelected[group] = null;
		}
		if(!myGroup.Contains(name))
			myGroup.Add(name);
		if(!(this is UIPage)){
			if(!groupsBt.TryGetValue(group, out myGroupBt)){
				myGroupBt = new List<UIGrouped>();
				groupsBt.Add(group, myGroupBt);
			}
			if(!myGroupBt.Contains(this))
				myGroupBt.Add(this);
		}
	}

	private void UnregisterToGroup(){
		if(!(this is UIPage) && myGroupBt != null)
			myGroupBt.Remove(this);
		if(myGroup != null){
			myGroup.Remove(name);
			if(groupSelected.ContainsKey(group) && groupSelected[group] == this)
				groupSelected[group] = null;
			myGroup = null;
		}
	}
	
	protected override void OnDestroy(){
		base.OnDestroy();
		// Pages keep their group entries when destroyed.
		if(!(this is UIPage))
			UnregisterToGroup();
	}
}
