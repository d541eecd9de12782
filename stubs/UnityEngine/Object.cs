// Stand-in for the Unity engine's object model: Object, GameObject, Component, Behaviour,
// MonoBehaviour and Transform, with the engine's lifecycle rules (see Engine.cs for the frame).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class ExecuteInEditMode : Attribute { }

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int lastId;
		internal readonly int id = ++lastId;
		internal bool destroyed;
		string _name = string.Empty;

		public virtual string name { get { return _name; } set { _name = value; } }

		/// <summary>A destroyed object compares equal to null, as in the engine.</summary>
		public static bool operator ==(Object a, Object b) {
			bool aNull = (object)a == null || a.destroyed;
			bool bNull = (object)b == null || b.destroyed;
			if (aNull || bNull) {
				return aNull && bNull;
			}
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return (object)o != null && !o.destroyed; }

		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object {
			return Engine.Instantiate(original);
		}

		/// <summary>Takes effect at the end of the frame.</summary>
		public static void Destroy(Object obj) {
			if (obj) {
				Engine.toDestroy.Add(obj);
			}
		}

		public static void DontDestroyOnLoad(Object obj) {
			GameObject go = obj as GameObject ?? ((Component)obj).gameObject;
			go.dontDestroy = true;
		}

		public static T FindObjectOfType<T>() where T : Object {
			foreach (GameObject root in Engine.roots.ToArray()) {
				T found = root.GetComponentInChildren<T>();
				if (found != null) {
					return found;
				}
			}
			return null;
		}
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		/// <summary>False for prefabs and for objects still being built; only live objects wake.</summary>
		internal bool live;
		internal bool dontDestroy;
		readonly Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types) {
			this.name = name;
			_transform = new Transform();
			Attach(_transform);
			if (Engine.building != null) {
				Engine.building.Add(this);
			} else {
				live = true;
				Engine.roots.Add(this);
			}
			foreach (Type t in types) {
				AddComponent(t);
			}
		}

		public Transform transform { get { return _transform; } }
		public bool activeSelf { get { return activeSelfValue; } }
		public bool activeInHierarchy {
			get { return activeSelfValue && (_transform.parent == null || _transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive(bool value) {
			if (activeSelfValue == value) {
				return;
			}
			bool was = activeInHierarchy;
			activeSelfValue = value;
			Engine.ActivationChanged(this, was);
		}

		internal void Attach(Component c) {
			c.gameObjectValue = this;
			components.Add(c);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type) {
			Component c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if (mb != null && live && activeInHierarchy) {
				Engine.Wake(mb);
			}
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					return (T)(object)c;
				}
			}
			return default(T);
		}
		public Component GetComponent(Type type) {
			return components.Find(c => type.IsInstanceOfType(c) && !c.destroyed);
		}
		public T[] GetComponents<T>() {
			List<T> list = new List<T>();
			foreach (Component c in components) {
				if (c is T && !c.destroyed) {
					list.Add((T)(object)c);
				}
			}
			return list.ToArray();
		}
		/// <summary>The object itself first, then its children depth first; active objects only.</summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
			List<T> list = new List<T>();
			Collect(this, list, includeInactive);
			return list.ToArray();
		}
		static void Collect<T>(GameObject go, List<T> list, bool includeInactive) {
			if (!includeInactive && !go.activeInHierarchy) {
				return;
			}
			list.AddRange(go.GetComponents<T>());
			foreach (Transform child in go._transform.children.ToArray()) {
				Collect(child.gameObject, list, includeInactive);
			}
		}
		public T GetComponentInChildren<T>() {
			T[] all = GetComponentsInChildren<T>();
			return all.Length > 0 ? all[0] : default(T);
		}
		/// <summary>
		/// This stub searches the object and its parents whether they are active or not. Unity's
		/// GetComponentInParent skips inactive objects by default.
		/// </summary>
		public T GetComponentInParent<T>() {
			for (Transform t = _transform; t != null; t = t.parent) {
				T c = t.gameObject.GetComponent<T>();
				if (c != null) {
					return c;
				}
			}
			return default(T);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			Engine.Send(this, methodName, value, options);
		}
	}

	public class Component : Object
	{
		internal GameObject gameObjectValue;

		public GameObject gameObject { get { return gameObjectValue; } }
		public Transform transform { get { return gameObjectValue.transform; } }
		public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return gameObject.GetComponentInParent<T>(); }
		public void SendMessage(string methodName, SendMessageOptions options) { gameObject.SendMessage(methodName, null, options); }
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			gameObject.SendMessage(methodName, value, options);
		}
	}

	public class Behaviour : Component
	{
		[SerializeField] bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value || destroyed) {
					return;
				}
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null) {
					Engine.EnabledChanged(mb);
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool awoken, enableCalled, started;

		public Coroutine StartCoroutine(IEnumerator routine) {
			return Engine.StartCoroutine(this, routine);
		}
	}

	public sealed class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal float resumeAt;
		internal int lastFrame;
	}

	public sealed class WaitForSeconds
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	/// <summary>
	/// World position is the parent's world position plus the local one; rotation and scale are
	/// kept, not composed.
	/// </summary>
	public sealed class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Quaternion localRotation;

		public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }
		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.position + localPosition; }
			set { localPosition = _parent == null ? value : value - _parent.position; }
		}
		public int childCount { get { return children.Count; } }
		public Transform FindChild(string childName) {
			return children.Find(c => c.name == childName);
		}

		/// <summary>Keeps the world position; wakes or puts to sleep what changes activity.</summary>
		public Transform parent {
			get { return _parent; }
			set {
				if (value == _parent) {
					return;
				}
				GameObject go = gameObject;
				bool was = go.activeInHierarchy;
				Vector3 world = position;
				SetParent(value);
				position = world;
				Engine.ActivationChanged(go, was);
			}
		}

		internal void SetParent(Transform value) {
			if (_parent != null) {
				_parent.children.Remove(this);
			} else {
				Engine.roots.Remove(gameObject);
			}
			_parent = value;
			if (_parent != null) {
				_parent.children.Add(this);
			} else if (gameObject.live) {
				Engine.roots.Add(gameObject);
			}
		}
	}
}
