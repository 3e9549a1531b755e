// Stand-in for Unity's physics, reduced to the axis-aligned boxes a 2D game needs: colliders, the character controller, rigidbodies, triggers and ray casts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		bool isEnabled = true;
		public bool isTrigger;
		public bool enabled { get { return isEnabled; } set { isEnabled = value; } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.parent) { Rigidbody r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		internal bool Solid { get { return enabled && !isTrigger && gameObject.active; } }

		// The world box of a local box, turned and scaled with the transform.
		internal Bounds WorldBox(Vector3 localCenter, Vector3 localSize)
		{
			Vector3 e = Vector3.Scale(transform.lossyScale, localSize) * 0.5f;
			Quaternion r = transform.rotation;
			Vector3 a = r * new Vector3(e.x, 0, 0), b = r * new Vector3(0, e.y, 0), c = r * new Vector3(0, 0, e.z);
			Vector3 ext = new Vector3(Math.Abs(a.x) + Math.Abs(b.x) + Math.Abs(c.x), Math.Abs(a.y) + Math.Abs(b.y) + Math.Abs(c.y), Math.Abs(a.z) + Math.Abs(b.z) + Math.Abs(c.z));
			return new Bounds(transform.TransformPoint(localCenter), ext * 2f);
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		public override Bounds bounds { get { return WorldBox(center, size); } }
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		/// <summary>
		/// A sphere collides here as the box around it, with each axis scaled on its own. Unity
		/// keeps it round and scales the radius by the largest axis.
		/// </summary>
		public override Bounds bounds { get { return WorldBox(center, Vector3.one * radius * 2f); } }
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		public int direction = 1;
		/// <summary>
		/// A capsule is likewise reduced to its bounding box here, not Unity's rounded shape.
		/// </summary>
		public override Bounds bounds
		{
			get
			{
				Vector3 size = Vector3.one * radius * 2f;
				size[direction] = Math.Max(height, radius * 2f);
				return WorldBox(center, size);
			}
		}
	}


	[Flags]
	public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4, CollidedSides = 1, CollidedBelow = 4 }

	public class ControllerColliderHit
	{
		public Collider collider { get; internal set; }
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Vector3 moveDirection { get; internal set; }
	}

	public class CharacterController : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		public float height = 2f;
		/// <summary>
		/// slopeLimit is never read. Move here only slides against boxes and never climbs slopes,
		/// unlike Unity's controller.
		/// </summary>
		public float slopeLimit = 45f;
		public CollisionFlags collisionFlags { get; private set; }
		public Vector3 velocity { get; private set; }
		public override Bounds bounds
		{
			get
			{
				Vector3 s = transform.lossyScale;
				float r = radius * Math.Max(Math.Abs(s.x), Math.Abs(s.z));
				return new Bounds(transform.TransformPoint(center), new Vector3(r * 2f, Math.Max(height * Math.Abs(s.y), r * 2f), r * 2f));
			}
		}

		public CollisionFlags Move(Vector3 motion)
		{
			Vector3 start = transform.position;
			List<KeyValuePair<Collider, Physics.Contact>> hits = new List<KeyValuePair<Collider, Physics.Contact>>();
			collisionFlags = Physics.Sweep(this, motion, hits);
			velocity = Time.deltaTime > 0 ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			foreach (KeyValuePair<Collider, Physics.Contact> h in hits)
			{
				ControllerColliderHit hit = new ControllerColliderHit { collider = h.Key, point = h.Value.point, normal = h.Value.normal, moveDirection = motion.normalized };
				foreach (MonoBehaviour m in GetComponents<MonoBehaviour>()) m.Send("OnControllerColliderHit", hit);
			}
			return collisionFlags;
		}
	}

	public enum RigidbodyConstraints { FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32 }

	public class Rigidbody : Component
	{
		public Vector3 velocity = Vector3.zero;
		public bool useGravity = true;
		public bool isKinematic;
		public float drag;
		public RigidbodyConstraints constraints;
		internal HashSet<Collider> touching = new HashSet<Collider>();

		internal void Simulate(float dt)
		{
			if (isKinematic) return;
			if (useGravity) velocity += Physics.gravity * dt;
			velocity *= Math.Max(0f, 1f - drag * dt);
			// Of the constraints only FreezePositionZ acts, because bodies here never rotate,
			// unlike Unity's rigidbodies.
			if ((constraints & RigidbodyConstraints.FreezePositionZ) != 0) velocity.z = 0;
			Collider own = GetComponentsInChildren<Collider>().FirstOrDefault(c => c.enabled && !c.isTrigger && c.attachedRigidbody == this);
			List<KeyValuePair<Collider, Physics.Contact>> hits = new List<KeyValuePair<Collider, Physics.Contact>>();
			if (own == null) transform.position += velocity * dt;
			else Physics.Sweep(own, velocity * dt, hits);
			// A body moved into a collider by its script meets it too.
			if (own != null)
				foreach (Collider c in Physics.Solids(own))
					if (own.bounds.Intersects(c.bounds) && !hits.Any(h => h.Key == c))
						hits.Add(new KeyValuePair<Collider, Physics.Contact>(c, new Physics.Contact { point = own.bounds.center, normal = Vector3.zero }));
			HashSet<Collider> now = new HashSet<Collider>();
			foreach (KeyValuePair<Collider, Physics.Contact> h in hits)
			{
				for (int i = 0; i < 3; i++) if (h.Value.normal[i] != 0) velocity[i] = 0;
				now.Add(h.Key);
				// Only OnCollisionEnter is sent. Unity also sends OnCollisionStay while contact
				// lasts and OnCollisionExit when it ends.
				if (touching.Contains(h.Key)) continue;
				Collision c = new Collision { collider = h.Key, contacts = new[] { new ContactPoint { point = h.Value.point, normal = h.Value.normal } } };
				gameObject.SendMessage("OnCollisionEnter", c);
				h.Key.gameObject.SendMessage("OnCollisionEnter", new Collision { collider = own, contacts = c.contacts });
			}
			touching = now;
		}
	}

	public struct ContactPoint
	{
		public Vector3 point, normal;
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
	}

	public struct LayerMask
	{
		// The project's layer table: Unity's built-in layers, then the game's own.
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "", "", "", "Collision", "Destroyable", "Shielded", "SliceOnly", "GroundOnly", "LumpClouds", "Touchable", "Player" };
		public int value;
		public static implicit operator int(LayerMask m) { return m.value; }
		public static implicit operator LayerMask(int v) { return new LayerMask { value = v }; }
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
	}

	public static class Physics
	{
		internal struct Contact { public Vector3 point, normal; }
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<KeyValuePair<Collider, Collider>> overlapping = new HashSet<KeyValuePair<Collider, Collider>>();
		const float Skin = 0.001f, Slop = 0.01f;

		internal static void Forget() { overlapping.Clear(); }

		static IEnumerable<Collider> All()
		{
			foreach (GameObject go in Host.objects.ToArray())
				if (go.active && !go.destroyed)
					foreach (Component c in go.components)
						if (c is Collider && ((Collider)c).enabled && !c.destroyed) yield return (Collider)c;
		}

		internal static Collider[] Solids(Collider mover)
		{
			Transform root = mover is CharacterController || mover.attachedRigidbody == null ? mover.transform : mover.attachedRigidbody.transform;
			return All().Where(c => !c.isTrigger && !c.transform.IsChildOf(root)).ToArray();
		}

		// Moves the collider's object by motion, one axis at a time, stopping at the first solid collider met on each.
		internal static CollisionFlags Sweep(Collider mover, Vector3 motion, List<KeyValuePair<Collider, Contact>> hits)
		{
			Transform root = mover is CharacterController || mover.attachedRigidbody == null ? mover.transform : mover.attachedRigidbody.transform;
			Collider[] solids = Solids(mover);
			CollisionFlags flags = CollisionFlags.None;
			for (int axis = 0; axis < 3; axis++)
			{
				float d = motion[axis];
				if (d == 0) continue;
				Bounds mb = mover.bounds;
				float allowed = Math.Abs(d);
				Collider hit = null;
				foreach (Collider c in solids)
				{
					Bounds ob = c.bounds;
					bool across = true;
					for (int other = 0; other < 3; other++)
						if (other != axis && (mb.max[other] <= ob.min[other] + Slop || mb.min[other] >= ob.max[other] - Slop) && ob.size[other] > 2 * Slop) across = false;
					if (!across) continue;
					float gap = d > 0 ? ob.min[axis] - mb.max[axis] : mb.min[axis] - ob.max[axis];
					if (gap < -Slop || gap - Skin >= allowed) continue;
					allowed = Math.Max(gap - Skin, 0f);
					hit = c;
				}
				Vector3 step = Vector3.zero;
				step[axis] = Math.Sign(d) * allowed;
				root.position += step;
				if (hit == null) continue;
				Vector3 normal = Vector3.zero;
				normal[axis] = -Math.Sign(d);
				Bounds moved = mover.bounds;
				Vector3 point = moved.center;
				point[axis] = d > 0 ? moved.max[axis] : moved.min[axis];
				hits.Add(new KeyValuePair<Collider, Contact>(hit, new Contact { point = point, normal = normal }));
				flags |= axis == 1 ? (d < 0 ? CollisionFlags.Below : CollisionFlags.Above) : CollisionFlags.Sides;
			}
			return flags;
		}

		static bool HasBody(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }

		// Moves the rigidbodies, then sends the trigger messages of the pairs that began, go on or ended.
		internal static void Simulate()
		{
			foreach (GameObject go in Host.objects.ToArray())
				if (go.active) foreach (Rigidbody r in go.GetComponents<Rigidbody>()) r.Simulate(Time.deltaTime);
			Collider[] all = All().ToArray();
			Bounds[] boxes = all.Select(c => c.bounds).ToArray();
			HashSet<KeyValuePair<Collider, Collider>> now = new HashSet<KeyValuePair<Collider, Collider>>();
			for (int i = 0; i < all.Length; i++)
				for (int j = i + 1; j < all.Length; j++)
				{
					Collider a = all[i], b = all[j];
					if (!(a.isTrigger || b.isTrigger) || !boxes[i].Intersects(boxes[j]) || a.gameObject == b.gameObject) continue;
					if (!(HasBody(a) || HasBody(b))) continue;
					if (a.attachedRigidbody != null && a.attachedRigidbody == b.attachedRigidbody) continue;
					KeyValuePair<Collider, Collider> pair = new KeyValuePair<Collider, Collider>(a, b);
					now.Add(pair);
					string message = overlapping.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
					Tell(a, message, b);
					Tell(b, message, a);
				}
			foreach (KeyValuePair<Collider, Collider> gone in overlapping)
				if (!now.Contains(gone))
				{
					Tell(gone.Key, "OnTriggerExit", gone.Value);
					Tell(gone.Value, "OnTriggerExit", gone.Key);
				}
			overlapping = now;
		}

		static void Tell(Collider to, string message, Collider other)
		{
			if (!Object.Alive(to) || !Object.Alive(other)) return;
			to.gameObject.SendMessage(message, other);
			Rigidbody body = to.attachedRigidbody;
			if (body != null && body.gameObject != to.gameObject) body.gameObject.SendMessage(message, other);
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float radius, float distance, int layerMask)
		{
			Ray ray = new Ray(origin, direction);
			List<RaycastHit> found = new List<RaycastHit>();
			foreach (Collider c in All())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				b.extents += Vector3.one * radius;
				float d;
				if (b.Contains(origin) || !b.IntersectRay(ray, out d) || d > distance) continue;
				Vector3 p = ray.GetPoint(d), normal = Vector3.zero;
				float best = float.MaxValue;
				for (int i = 0; i < 3; i++)
				{
					float toMin = Math.Abs(p[i] - b.min[i]), toMax = Math.Abs(p[i] - b.max[i]);
					if (toMin < best) { best = toMin; normal = Vector3.zero; normal[i] = -1; }
					if (toMax < best) { best = toMax; normal = Vector3.zero; normal[i] = 1; }
				}
				found.Add(new RaycastHit { collider = c, distance = d, normal = normal, point = p - normal * radius });
			}
			found.Sort((x, y) => x.distance.CompareTo(y.distance));
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, 0, distance, layerMask).Count > 0; }
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask) { return SphereCast(origin, 0, direction, out hit, distance, layerMask); }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { return SphereCast(ray.origin, 0, ray.direction, out hit, distance, layerMask); }
		public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask) { return Cast(ray.origin, ray.direction, 0, distance, layerMask).ToArray(); }
		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			List<RaycastHit> all = Cast(origin, direction, radius, distance, layerMask);
			hit = all.FirstOrDefault();
			return all.Count > 0;
		}
		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance, int layerMask) { return Cast(origin, direction, radius, distance, layerMask).ToArray(); }
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float distance, int layerMask) { return SphereCast(ray.origin, radius, ray.direction, out hit, distance, layerMask); }
	}
}
