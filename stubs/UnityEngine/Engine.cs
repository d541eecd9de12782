// Stand-in for the Unity engine's player loop: it wakes objects, runs frames, copies prefabs,
// destroys objects and loads levels. The host (host/) registers prefabs and levels here, sets
// each frame's input and calls Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> roots = new List<GameObject>();
		internal static List<Object> toDestroy = new List<Object>();
		/// <summary>Objects made while this is set are not live yet (prefabs, levels being built).</summary>
		internal static List<GameObject> building;
		static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		static Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
		static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
		static Dictionary<string, Action> levels = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static string levelAskedFor;

		public static bool quitRequested;
		public static string loadedLevel;

		public static IList<GameObject> Roots { get { return roots.AsReadOnly(); } }

		/// <summary>A prefab is built on its first Resources.Load and never wakes.</summary>
		public static void RegisterPrefab(string path, Func<GameObject> build) {
			prefabBuilders[path] = build;
			prefabs.Remove(path);
		}

		public static void RegisterLevel(string name, Action build) {
			levels[name] = build;
		}

		/// <summary>Builds objects that stay asleep, as a prefab's parts or a library are.</summary>
		public static T BuildAsleep<T>(Func<T> build) {
			List<GameObject> outer = building;
			building = new List<GameObject>();
			try {
				return build();
			} finally {
				building = outer;
			}
		}

		internal static GameObject LoadPrefab(string path) {
			GameObject prefab;
			if (!prefabs.TryGetValue(path, out prefab)) {
				Func<GameObject> build;
				if (!prefabBuilders.TryGetValue(path, out build)) {
					return null;
				}
				prefabs[path] = prefab = BuildAsleep(build);
			}
			return prefab;
		}

		internal static void AskLevel(string name) {
			levelAskedFor = name;
		}

		/// <summary>Destroys every root not kept by DontDestroyOnLoad, then builds the level.</summary>
		public static void LoadLevel(string name) {
			Action build;
			if (!levels.TryGetValue(name, out build)) {
				Debug.LogError("Level '" + name + "' couldn't be loaded");
				return;
			}
			foreach (GameObject root in roots.ToArray()) {
				if (!root.dontDestroy) {
					DestroyNow(root);
				}
			}
			loadedLevel = name;
			List<GameObject> made = new List<GameObject>();
			List<GameObject> outer = building;
			building = made;
			try {
				build();
			} finally {
				building = outer;
			}
			MakeLive(made);
		}

		static void MakeLive(List<GameObject> made) {
			foreach (GameObject go in made) {
				go.live = true;
			}
			foreach (GameObject go in made) {
				if (go.transform.parent == null && !go.destroyed) {
					roots.Add(go);
				}
			}
			foreach (GameObject go in made) {
				if (go.transform.parent == null && go.activeInHierarchy) {
					Activate(go);
				}
			}
		}

		/// <summary>
		/// One frame of 1/60 s: pending Starts, FixedUpdate, physics, Update (with tweens),
		/// coroutines, LateUpdate, destroys, then the level asked for.
		/// </summary>
		public static void Frame() {
			Time.time += Time.deltaTime;
			Time.frameCount++;
			behaviours.RemoveAll(b => b.destroyed);
			while (pendingStart.Count > 0) {
				MonoBehaviour[] starting = pendingStart.ToArray();
				pendingStart.Clear();
				foreach (MonoBehaviour mb in starting) {
					if (!mb.started && mb.enableCalled && !mb.destroyed) {
						mb.started = true;
						Call(mb, "Start", null);
					}
				}
			}
			// FixedUpdate and the physics step run exactly once per frame in this stub. Unity runs
			// them zero or more times per frame on its own fixed timestep.
			RunPhase("FixedUpdate");
			Physics2D.Step(Time.deltaTime);
			RunPhase("Update");
			Guard(() => DG.Tweening.DOTween.Step(Time.deltaTime));
			RunCoroutines();
			RunPhase("LateUpdate");
			for (int i = 0; i < toDestroy.Count; i++) {
				DestroyNow(toDestroy[i]);
			}
			toDestroy.Clear();
			Input.EndFrame();
			if (levelAskedFor != null) {
				string level = levelAskedFor;
				levelAskedFor = null;
				LoadLevel(level);
			}
		}

		static void RunPhase(string phase) {
			foreach (MonoBehaviour mb in behaviours.ToArray()) {
				if (mb.started && mb.enableCalled && !mb.destroyed) {
					Call(mb, phase, null);
				}
			}
		}

		#region lifecycle
		internal static void ActivationChanged(GameObject go, bool was) {
			if (!go.live) {
				return;
			}
			bool now = go.activeInHierarchy;
			if (now && !was) {
				Activate(go);
			} else if (was && !now) {
				Deactivate(go);
			}
		}

		/// <summary>
		/// The object has just become active in its hierarchy: Awake and OnEnable each behaviour,
		/// then its children; stops where a behaviour deactivates it.
		/// </summary>
		static void Activate(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				if (!go.activeInHierarchy) {
					return;
				}
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null) {
					Wake(mb);
				}
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				if (go.activeInHierarchy && child.gameObject.activeSelf) {
					Activate(child.gameObject);
				}
			}
		}

		internal static void Wake(MonoBehaviour mb) {
			if (mb.destroyed) {
				return;
			}
			if (!mb.awoken) {
				mb.awoken = true;
				behaviours.Add(mb);
				Call(mb, "Awake", null);
			}
			if (mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy) {
				mb.enableCalled = true;
				Call(mb, "OnEnable", null);
				if (!mb.started) {
					pendingStart.Add(mb);
				}
			}
		}

		static void Deactivate(GameObject go) {
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.enableCalled) {
					mb.enableCalled = false;
					Call(mb, "OnDisable", null);
				}
			}
			coroutines.RemoveAll(co => co.owner.gameObject == go);
			foreach (Transform child in go.transform.children.ToArray()) {
				if (child.gameObject.activeSelf) {
					Deactivate(child.gameObject);
				}
			}
		}

		internal static void EnabledChanged(MonoBehaviour mb) {
			if (!mb.awoken) {
				return;
			}
			if (mb.enabled && !mb.enableCalled && mb.gameObject.activeInHierarchy) {
				mb.enableCalled = true;
				Call(mb, "OnEnable", null);
				if (!mb.started) {
					pendingStart.Add(mb);
				}
			} else if (!mb.enabled && mb.enableCalled) {
				mb.enableCalled = false;
				Call(mb, "OnDisable", null);
			}
		}

		static void DestroyNow(Object obj) {
			if (obj.destroyed) {
				return;
			}
			GameObject go = obj as GameObject;
			if (go == null) {
				Component c = (Component)obj;
				DestroyComponent(c);
				c.gameObject.components.Remove(c);
				return;
			}
			foreach (Transform child in go.transform.children.ToArray()) {
				DestroyNow(child.gameObject);
			}
			foreach (Component c in go.components.ToArray()) {
				DestroyComponent(c);
			}
			if (go.transform.parent != null && !go.transform.parent.destroyed) {
				go.transform.parent.children.Remove(go.transform);
			}
			roots.Remove(go);
			go.destroyed = true;
		}

		static void DestroyComponent(Component c) {
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null) {
				if (mb.enableCalled) {
					mb.enableCalled = false;
					Call(mb, "OnDisable", null);
				}
				if (mb.awoken) {
					Call(mb, "OnDestroy", null);
				}
				coroutines.RemoveAll(co => co.owner == mb);
			}
			c.destroyed = true;
		}
		#endregion

		#region messages
		/// <summary>
		/// The method of that name on the behaviour's type or a base type, any access, taking no
		/// parameter or one.
		/// </summary>
		static MethodInfo FindMethod(Type type, string name) {
			MethodInfo found;
			if (methods.TryGetValue((type, name), out found)) {
				return found;
			}
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType) {
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition) {
						found = m;
						break;
					}
				}
			}
			methods[(type, name)] = found;
			return found;
		}

		/// <summary>Calls a message on a behaviour; an exception is logged, as the engine does.</summary>
		static bool Call(MonoBehaviour mb, string name, object arg) {
			MethodInfo m = FindMethod(mb.GetType(), name);
			if (m == null) {
				return false;
			}
			object[] args = null;
			if (m.GetParameters().Length == 1) {
				ParameterInfo p = m.GetParameters()[0];
				args = new object[] { arg ?? (p.ParameterType.IsValueType ? Activator.CreateInstance(p.ParameterType) : null) };
			}
			Guard(() => m.Invoke(mb, args));
			return true;
		}

		static void Guard(Action act) {
			try {
				act();
			} catch (Exception e) {
				while (e is TargetInvocationException && e.InnerException != null) {
					e = e.InnerException;
				}
				Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
		}

		/// <summary>Reaches every behaviour of the object, enabled or not, if it is active in its hierarchy.</summary>
		internal static void Send(GameObject go, string name, object value, SendMessageOptions options) {
			if (!go.live || go.destroyed || !go.activeInHierarchy) {
				return;
			}
			bool received = false;
			foreach (Component c in go.components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed) {
					received |= Call(mb, name, value);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver) {
				Debug.LogError("SendMessage " + name + " has no receiver!");
			}
		}
		#endregion

		#region coroutines
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (!owner.gameObject.activeInHierarchy) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			if (Advance(co)) {
				coroutines.Add(co);
			}
			return co;
		}

		static bool Advance(Coroutine co) {
			bool more = false;
			Guard(() => more = co.routine.MoveNext());
			if (!more) {
				return false;
			}
			co.lastFrame = Time.frameCount;
			WaitForSeconds wait = co.routine.Current as WaitForSeconds;
			co.resumeAt = wait != null ? Time.time + wait.seconds - 1e-4f : 0;
			return true;
		}

		static void RunCoroutines() {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (coroutines.Contains(co) && co.lastFrame < Time.frameCount && Time.time >= co.resumeAt) {
					if (!Advance(co)) {
						coroutines.Remove(co);
					}
				}
			}
		}
		#endregion

		#region Instantiate
		/// <summary>
		/// Copies the whole hierarchy with fresh components and their serialized fields; references
		/// into the copied hierarchy point at the copies. The copy's root is named "(Clone)".
		/// </summary>
		internal static T Instantiate<T>(T original) where T : Object {
			if (original == null) {
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> made = new List<GameObject>();
			List<GameObject> outer = building;
			building = made;
			GameObject copy;
			try {
				copy = CopyTree(source, null, map);
				foreach (KeyValuePair<Object, Object> pair in map) {
					if (pair.Key is Component && !(pair.Key is Transform)) {
						CopyFields(pair.Key, pair.Value, map);
					}
				}
			} finally {
				building = outer;
			}
			copy.name = source.name + "(Clone)";
			copy.transform.localPosition = source.transform.position;
			if (outer != null) {
				// A copy placed in a level or prefab being built wakes with the rest of it.
				outer.AddRange(made);
			} else {
				MakeLive(made);
			}
			return (T)map[original];
		}

		static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<Object, Object> map) {
			GameObject go = new GameObject(source.name);
			go.activeSelfValue = source.activeSelfValue;
			map[source] = go;
			map[source.transform] = go.transform;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			if (parent != null) {
				go.transform.SetParent(parent.transform);
			}
			foreach (Component c in source.components) {
				if (!(c is Transform) && !c.destroyed) {
					Component made = (Component)Activator.CreateInstance(c.GetType(), true);
					go.Attach(made);
					map[c] = made;
				}
			}
			foreach (Transform child in source.transform.children) {
				CopyTree(child.gameObject, go, map);
			}
			return go;
		}

		static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != null && t != typeof(Component) && t != typeof(object); t = t.BaseType) {
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !IsSerializable(f.FieldType)) {
						continue;
					}
					f.SetValue(to, CopyValue(f.GetValue(from), f.FieldType, map));
				}
			}
		}

		static bool IsSerializable(Type t) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) {
				return true;
			}
			if (t.IsArray) {
				return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
			}
			if (t.IsGenericType) {
				return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
			}
			return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !typeof(Delegate).IsAssignableFrom(t);
		}

		static object CopyValue(object value, Type type, Dictionary<Object, Object> map) {
			if (type == typeof(string)) {
				return value ?? string.Empty;
			}
			if (value == null || type.IsPrimitive || type.IsEnum) {
				return value;
			}
			Object obj = value as Object;
			if (obj != null) {
				Object mapped;
				return map.TryGetValue(obj, out mapped) ? mapped : obj;
			}
			Array array = value as Array;
			if (array != null) {
				Type element = type.GetElementType();
				Array copy = Array.CreateInstance(element, array.Length);
				for (int i = 0; i < array.Length; i++) {
					copy.SetValue(CopyValue(array.GetValue(i), element, map), i);
				}
				return copy;
			}
			IList list = value as IList;
			if (list != null) {
				Type element = type.GetGenericArguments()[0];
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list) {
					copy.Add(CopyValue(item, element, map));
				}
				return copy;
			}
			if (type.IsValueType) {
				return value;
			}
			ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			object made = ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
			CopyFields(value, made, map);
			return made;
		}
		#endregion
	}
}
