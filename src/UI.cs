/*
 * Keeps one persistent UI root with registries for finding UI items by name and acting on named
 * groups of them. Three serializable dictionaries store parallel key and value lists and rebuild a
 * Dictionary lookup lazily or in UI.Awake. submit records which prefab holds each item name and
 * which groups its grouped items join. Get instantiates that prefab when a name is missing from
 * the static table that AddItem and RemoveItem maintain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using Object = UnityEngine.Object;

/// <summary>
/// Index i in keys pairs with index i in values; every mutator updates both lists and the lookup
/// together.
/// </summary>
[System.Serializable]
public class SerializedDictionary1{

	Dictionary<string, Object> _lud;
	[SerializeField] private List<string> keys = new List<string>();
	[SerializeField] private List<Object> values = new List<Object>();

	public Dictionary<string, Object> lud{
		get{
			if(_lud == null){startLud();}
			return _lud;
		}
	}

	public void Remove(string key){
		int index = keys.IndexOf(key);
		if(index == -1){
			return;
		}
		keys.RemoveAt(index);
		values.RemoveAt(index);
		lud.Remove(key);
	}

	/// <summary>
	/// Removes each entry holding this value, rescanning after every removal since the indices
	/// shift.
	/// </summary>
	public void RemoveFromValue(Object value){
		int index = values.IndexOf(value);
		while(index > -1){
			string key = keys[index];
			keys.RemoveAt(index);
			values.RemoveAt(index);
			lud.Remove(key);
			index = values.IndexOf(value);
		}
	}

	public void Add(string key, Object value){
		int index = keys.IndexOf(key);
		if(index == -1){
			keys.Add(key);
			values.Add(value);
		}else{
			values[index] = value;
		}
		lud[key] = value;
	}

	public bool TryGetValue(string key, out Object returned){
		return lud.TryGetValue(key, out returned);
	}


	/// <summary>
	/// Adds pairs last first; if Add throws, as on a repeated key, it returns and the lower-indexed
	/// pairs stay out of the lookup.
	/// </summary>
	public void startLud(){
		_lud = new Dictionary<string, Object>();
		int i = keys.Count;
		while(i-- > 0){
			try{
				lud.Add(keys[i], values[i]);
			}catch{
				return;
			}
		}
	}
}

[System.Serializable]
public class ListOfStrings{
	public List<string> list = new List<string>();
	public ListOfStrings(List<string> list){
		this.list = list;
	}
}

[System.Serializable]
public class ListOfStringPair{
	public List<StringPair> list = new List<StringPair>();
	public ListOfStringPair(List<StringPair> list){
		this.list = list;
	}
}

[System.Serializable]
public class StringPair{
	public string one;
	public string two;
	public StringPair(string one, string two){
		this.one = one;
		this.two = two;
	}
}




[System.Serializable]
public class SerializedDictionary2{

	Dictionary<string, ListOfStrings> _lud;
	[SerializeField] private List<string> keys = new List<string>();
	[SerializeField] private List<ListOfStrings> values = new List<ListOfStrings>();

	public Dictionary<string, ListOfStrings> lud{
		get{
			if(_lud == null){startLud();}
			return _lud;
		}
	}

	public void Remove(string key){
		int index = keys.IndexOf(key);
		if(index == -1){
			return;
		}
		keys.RemoveAt(index);
		values.RemoveAt(index);
		lud.Remove(key);
	}

	public void Add(string key, List<string> value){
		int index = keys.IndexOf(key);
		if(index == -1){
			keys.Add(key);
			ListOfStrings los = new ListOfStrings(value);
			values.Add(los);
			lud[key] = los;
		}else{
			values[index].list = value;
			lud[key].list = value;
		}
	}

	/// <summary>
	/// After startLud or a first Add, the lookup and values share each ListOfStrings, so editing
	/// the returned list changes the stored value.
	/// </summary>
	public bool TryGetValue(string key, out List<string> returned){
		ListOfStrings list;
		bool value = lud.TryGetValue(key, out list);
		if(list != null){
			returned = list.list;
		}else{
			returned = null;
		}
		return value;
	}


	public void startLud(){
		_lud = new Dictionary<string, ListOfStrings>();
		int i = keys.Count;
		while(i-- > 0){
			try{
				lud.Add(keys[i], values[i]);
			}catch{
				return;
			}
		}
	}

}










//-------------------------------------


[System.Serializable]
public class SerializedDictionary3{

	/// <summary>
	/// Same layout as SerializedDictionary2; submit stores (group, item name) pairs here under each
	/// object name.
	/// </summary>
	Dictionary<string, ListOfStringPair> _lud;
	[SerializeField] private List<string> keys = new List<string>();
	[SerializeField] private List<ListOfStringPair> values = new List<ListOfStringPair>();

	public Dictionary<string, ListOfStringPair> lud{
		get{
			if(_lud == null){startLud();}
			return _lud;
		}
	}

	public void Remove(string key){
		int index = keys.IndexOf(key);
		if(index == -1){
			return;
		}
		keys.RemoveAt(index);
		values.RemoveAt(index);
		lud.Remove(key);
	}

	public void Add(string key, List<StringPair> value){
		int index = keys.IndexOf(key);
		if(index == -1){
			keys.Add(key);
			ListOfStringPair los = new ListOfStringPair(value);
			values.Add(los);
			lud[key] = los;
		}else{
			values[index].list = value;
			lud[key].list = value;
		}
	}

	public bool TryGetValue(string key, out List<StringPair> returned){
		ListOfStringPair list;
		bool value = lud.TryGetValue(key, out list);
		if(list != null){
			returned = list.list;
		}else{
			returned = null;
		}
		return value;
	}


	public void startLud(){
		_lud = new Dictionary<string, ListOfStringPair>();
		int i = keys.Count;
		while(i-- > 0){
			try{
				lud.Add(keys[i], values[i]);
			}catch{
				return;
			}
		}
	}

}









[ExecuteInEditMode]
public class UI : MonoBehaviour {

	static Camera _camera;
	public static Camera camera{
		get{
			if(_camera==null){
				_camera = instance.GetComponentInChildren<Camera>();
			}
			return _camera;
		}
	}




	/// <summary>
	/// Methods on this object are found by name and invoked by UIButton and UIReactionFunction.
	/// </summary>
	public MonoBehaviour _FPI;
	Object fpi;
	public static MonoBehaviour FPI{
		get{
			return instance._FPI;
		}
	}

	static UI _instance;

	/// <summary>
	/// Maps an item name to the prefab containing it; submit writes it and Get reads it.
	/// </summary>
	[HideInInspector] [SerializeField] private SerializedDictionary1 topmostLinks = new SerializedDictionary1();
	
	public static Caller caller = new Caller();
	private static Dictionary<string, UIItem> items = new Dictionary<string, UIItem>();
	/// <summary>
	/// Returns null for an unknown name when instantiateIfNotThere is false. Otherwise it
	/// instantiates the linked prefab, if any, then reads items[name], which throws
	/// KeyNotFoundException unless that name was registered through AddItem by then.
	/// </summary>
	public static UIItem Get(string name, bool instantiateIfNotThere=true){
		UIItem item = null;
		if(!items.TryGetValue(name, out item)){
			if(instantiateIfNotThere){
				Object obj;
				if(instance.topmostLinks.TryGetValue(name, out obj)){
					Instantiate(obj);
				}
				item = items[name];
			}
		}
		return item;
	}
	public static T Get<T>(string name) where T : MonoBehaviour{
		UIItem item = Get(name);
		if(item is T){
			return item as T;
		}else{
			return item.GetComponent<T>();
		}
	}
	public static UIButton GetButton(string name, bool instantiateIfNotThere=true){
		UIItem item = Get(name, instantiateIfNotThere);
		if(item == null){
			return null;
		}
		if(item is UIButton){
			return item as UIButton;
		}else{
			return item.GetComponent<UIButton>();
		}
	}
	public static UIPage GetPage(string name, bool instantiateIfNotThere=true){
		UIItem item = Get(name, instantiateIfNotThere);
		if(item == null){
			return null;
		}
		if(item is UIPage){
			return item as UIPage;
		}else{
			return item.GetComponent<UIPage>();
		}
	}

	[HideInInspector] [SerializeField] public SerializedDictionary2 groups = new SerializedDictionary2();

	[HideInInspector] [SerializeField] private SerializedDictionary3 groupLinks = new SerializedDictionary3();
	// key = name of prefab - value = each group mentioned by any UI item in the prefab
	
	public void submit(GameObject go, Object prefab){
		// Drops every name linked to this prefab and every membership recorded under go.name,
		// removing groups left empty, so resubmitting starts clean.
		instance.topmostLinks.RemoveFromValue(prefab);

		List<StringPair> spList;
		if(instance.groupLinks.TryGetValue(go.name, out spList)){
			int j = spList.Count;
			while(j-- > 0){
				StringPair sp = spList[j];
				List<string> groupContents;
				if(instance.groups.TryGetValue(sp.one, out groupContents)){
					groupContents.Remove(sp.two);
					if(groupContents.Count == 0){
						instance.groups.Remove(sp.one);
					}
				}
			}
		}

		// This fresh list is what TryGetValue returns below, so pairs added to it are stored.
		instance.groupLinks.Add(go.name, new List<StringPair>());

		// Each child UIItem is linked by name to the prefab; each UIGrouped with a group joins
		// that group once and is recorded as a pair.
		UIItem[] items = go.GetComponentsInChildren<UIItem>();
		int i = items.Length;
		while(i-- > 0){
			instance.topmostLinks.Remove(items[i].name);
			instance.topmostLinks.Add(items[i].name, prefab);

			if(items[i] is UIGrouped){
				UIGrouped item = items[i] as UIGrouped;
				if(!string.IsNullOrEmpty(item.group)){
					List<string> group;
					if(!instance.groups.TryGetValue(item.group, out group)){
						group = new List<string>();
						instance.groups.Add(item.group, group);
					}
					if(!group.Contains(item.name)){
						group.Add(item.name);
					}
					List<StringPair> link;
					if(instance.groupLinks.TryGetValue(go.name, out link)){
						link.Add(new StringPair(item.group, item.name));
					}
				}
			}
		}
	}

	/// <summary>
	/// The first item registered under a name keeps it; later ones are ignored.
	/// </summary>
	internal static void AddItem(UIItem item){
		if(!items.ContainsKey(item.name)){
			items.Add(item.name, item);
		}
	}
	/// <summary>
	/// Removal goes by name only, clearing whichever item is stored under it.
	/// </summary>
	internal static void RemoveItem(UIItem item){
		items.Remove(item.name);
	}

	

	/// <summary>
	/// Checks ancestors only, from the direct parent up, and returns the nearest T or null.
	/// </summary>
	public static T GetParent<T>(GameObject go) where T : UIItem{
		Transform t = go.transform;
		
		while(t.transform.parent != null){
			t = t.transform.parent;
			T item = t.GetComponent<T>();
			if(item != null){
				return item;
			}
		}
		return null;
	}

	public static UIItem GetParent(GameObject go){
		return GetParent<UIItem>(go);
	}

	/// <summary>
	/// Example: 1234567 has length 7, so i = 4 then 1, giving "1234,567" then "1,234,567"; for
	/// -1234 the sign is not counted, i = 1, and the comma goes at index 2, giving "-1,234".
	/// </summary>
	public static string spacify(int val){
		string ret = val.ToString();
		int i = ret.Length;
		if(ret.IndexOf("-") == 0){
			i--;
		}
		i -= 3;
		while(i > 0){
			ret = ret.Insert(i + (val < 0 ? 1 : 0), ",");
			i -= 3;
		}
		return ret;
	}

	/// <summary>
	/// Formats tenths of a second as mm:ss:t0; 754 gives 1 minute, 15 seconds and 4 tenths, so
	/// "01:15:40". Minutes are padded, not capped.
	/// </summary>
	public static string timify(int tenthSeconds){
		int minutes = Mathf.FloorToInt (tenthSeconds / 600);
		int seconds = Mathf.FloorToInt (tenthSeconds % 600 / 10);
		int tenths = Mathf.FloorToInt (tenthSeconds % 600 % 10);
		string m = minutes.ToString();
		string s = seconds.ToString();
		string t = tenths.ToString();
		if(minutes < 10){
			m = "0" + minutes;
		}
		if(seconds < 10){
			s = "0" + seconds;
		}
		return m+":"+s+":"+t+"0";
	}

	/// <summary>
	/// Unknown groups are ignored; members are instantiated if needed before they are opened.
	/// </summary>
	public static void OpenGroup(string group, bool instant=false, bool openAnyway=false){
		List<string> content;
		if(!instance.groups.TryGetValue(group, out content)){
			return;
		}
		int i = content.Count;
		while(i-- > 0){
			GetPage(content[i]).Open (true, instant, openAnyway);
		}
	}

	/// <summary>
	/// Only members that are already registered are closed; none are instantiated.
	/// </summary>
	public static void CloseGroup(string group, bool instant=false, bool noReaction=false){
		List<string> content;
		if(!instance.groups.TryGetValue(group, out content)){
			return;
		}
		int i = content.Count;
		while(i-- > 0){
			UIPage page = GetPage(content[i], false);
			if(page != null){
				page.Close(instant, noReaction);
			}
		}
	}
	
	/// <summary>
	/// Members that are not UIGrouped are skipped. An item that is inactive in the hierarchy is
	/// detached from its parent and activated for act, then its parent and its own active state are
	/// restored.
	/// </summary>
	public static void DoToGroup(string group, Action<UIGrouped> act, bool instantiateIfNotThere=true){
		List<string> content;
		if(!instance.groups.TryGetValue(group, out content)){
			return;
		}
		int i = content.Count;
		while(i-- > 0){
			UIGrouped item = Get(content[i], instantiateIfNotThere) as UIGrouped;
			if(item != null){
				Transform store = null;
				bool activeSelf = item.gameObject.activeSelf;
				if(!item.gameObject.activeInHierarchy){
					store = item.transform.parent;
					// Without detaching, an inactive ancestor would keep it inactive in the
					// hierarchy even after SetActive.
					item.transform.parent = null;
				}
				if(!activeSelf){
					item.gameObject.SetActive(true);
				}

				act(item);

				if(store != null){
					item.transform.parent = store;
				}
				item.gameObject.SetActive(activeSelf);
			}
		}
	}

	
	
	/// <summary>
	/// Only the first UI to wake becomes the instance; the lookups are rebuilt from their lists,
	/// the root survives scene loads, and the ControllerButton values are cached.
	/// </summary>
	private void Awake(){
		if(_instance != null){
			return;
		}
		_instance = this;

		groups.startLud();
		groupLinks.startLud();
		topmostLinks.startLud();

		DontDestroyOnLoad(this.gameObject);
		
		buttons = (ControllerButton[])System.Enum.GetValues(typeof(ControllerButton));

	}
	
	
	
	
	IEnumerator load(){
		yield return new WaitForSeconds(1f);
		
		SaveObject.Initialize("Stats", null);
		SaveObject.Load("player1");
		
		StartCoroutine(Save());
	}
	
	IEnumerator Save(){
		yield return new WaitForSeconds(1f);
		SaveObject.Save();
	}
	
	
	/// <summary>
	/// Clearing the instance lets the getter find or create a new root.
	/// </summary>
	private void OnDestroy(){
		_instance = null;
	}

	
	
	/// <summary>
	/// In play mode it runs Awake on an existing UI or instantiates and renames the UIRoot
	/// resource; in edit mode it runs Awake on the UI it finds. It returns whatever _instance holds
	/// afterwards.
	/// </summary>
	public static UI instance{
		get{
			if(_instance == null){
				UI existing = FindObjectOfType<UI>();
				if(Application.isPlaying){
					if(existing == null){
						Instantiate( Resources.Load("UIRoot") ).name = "UIRoot";
					}else{
						existing.Awake();
					}
				}else{
					existing.Awake();
				}
			}
			return _instance;
		}
	}

	private ControllerButton[] buttons;
	public bool _usesControllers = true;
	public static bool usesControllers{
		get{
			return instance._usesControllers;
		}
	}
	
	/// <summary>
	/// Reading instance finds or creates the root; nothing else is done.
	/// </summary>
	public static void Initialize(){
		if(instance == null){

		}
	}
}
