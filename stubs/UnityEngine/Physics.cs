// Stand-in for the Unity engine's 2D physics: bodies move by their velocity, slowed by drag, and
// overlapping circles with a trigger send OnTriggerEnter2D / OnTriggerStay2D. Solid colliders are
// not pushed apart.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode2D { Force, Impulse }

	public class Collision2D { }

	public struct RaycastHit2D { }

	/// <summary>The 3D collider: nothing in a 2D game has one.</summary>
	public class Collider : Component
	{
		public bool enabled = true;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
		internal virtual float Radius { get { return 0; } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal override float Radius { get { return radius; } }
	}

	public class Rigidbody2D : Component
	{
		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		Vector2 _velocity;
		internal bool sleeping;

		public Vector2 velocity {
			get { return _velocity; }
			set {
				_velocity = value;
				if (value.sqrMagnitude > 0) {
					sleeping = false;
				}
			}
		}
		public Vector2 position {
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}

		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) {
			_velocity += force / mass * (mode == ForceMode2D.Impulse ? 1 : Time.deltaTime);
			sleeping = false;
		}
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
	}

	public static class Physics2D
	{
		static HashSet<(int, int)> ignored = new HashSet<(int, int)>();
		static HashSet<(int, int)> touching = new HashSet<(int, int)>();

		static (int, int) Key(Collider2D a, Collider2D b) {
			return a.id < b.id ? (a.id, b.id) : (b.id, a.id);
		}

		public static void IgnoreCollision(Collider2D a, Collider2D b, bool ignore = true) {
			if (a == null || b == null) {
				return;
			}
			if (ignore) {
				ignored.Add(Key(a, b));
			} else {
				ignored.Remove(Key(a, b));
			}
		}

		static void Gather(GameObject go, List<Rigidbody2D> bodies, List<Collider2D> colliders) {
			if (!go.activeInHierarchy) {
				return;
			}
			bodies.AddRange(go.GetComponents<Rigidbody2D>());
			foreach (Collider2D c in go.GetComponents<Collider2D>()) {
				if (c.enabled) {
					colliders.Add(c);
				}
			}
			foreach (Transform child in go.transform.children) {
				Gather(child.gameObject, bodies, colliders);
			}
		}

		internal static void Step(float dt) {
			List<Rigidbody2D> bodies = new List<Rigidbody2D>();
			List<Collider2D> colliders = new List<Collider2D>();
			foreach (GameObject root in Engine.roots) {
				Gather(root, bodies, colliders);
			}
			foreach (Rigidbody2D body in bodies) {
				if (!body.sleeping) {
					body.velocity = body.velocity * (1f / (1f + body.drag * dt));
					body.position += body.velocity * dt;
				}
			}
			int n = colliders.Count;
			Rigidbody2D[] rig = new Rigidbody2D[n];
			Vector2[] pos = new Vector2[n];
			for (int i = 0; i < n; i++) {
				rig[i] = colliders[i].attachedRigidbody;
				pos[i] = colliders[i].transform.position;
			}
			HashSet<(int, int)> now = new HashSet<(int, int)>();
			for (int i = 0; i < n; i++) {
				Collider2D a = colliders[i];
				if (rig[i] != null && rig[i].sleeping) {
					continue;
				}
				for (int j = i + 1; j < n; j++) {
					Collider2D b = colliders[j];
					if (!a.isTrigger && !b.isTrigger || rig[i] == rig[j] || rig[j] != null && rig[j].sleeping) {
						continue;
					}
					float reach = a.Radius + b.Radius;
					if ((pos[i] - pos[j]).sqrMagnitude >= reach * reach || ignored.Contains(Key(a, b))) {
						continue;
					}
					if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) {
						continue;
					}
					(int, int) key = Key(a, b);
					now.Add(key);
					if (!touching.Contains(key)) {
						a.gameObject.SendMessage("OnTriggerEnter2D", b, SendMessageOptions.DontRequireReceiver);
						b.gameObject.SendMessage("OnTriggerEnter2D", a, SendMessageOptions.DontRequireReceiver);
					}
					a.gameObject.SendMessage("OnTriggerStay2D", b, SendMessageOptions.DontRequireReceiver);
					b.gameObject.SendMessage("OnTriggerStay2D", a, SendMessageOptions.DontRequireReceiver);
				}
			}
			// A pair that stops overlapping is just left out of the new set, so no OnTriggerExit2D
			// is sent. Unity sends OnTriggerExit2D to both objects.
			touching = now;
		}
	}
}
