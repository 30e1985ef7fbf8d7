// Stand-in for Unity's physics: colliders (box, sphere, capsule, character controller), rigidbodies,
// layers and ray casts. Rays are tested against the enabled colliders of live objects (a capsule as its
// bounding box). Bodies don't fall; a CharacterController moves as told (moving down, it stops on the
// ground under it) and is then pushed out of the static world (solid colliders of objects with no
// controller or body of their own), standing on what it lands on. Triggers: each frame, a trigger and a collider of a body (a Rigidbody or a
// CharacterController) whose boxes meet get OnTriggerEnter, then OnTriggerStay, and OnTriggerExit when
// they part (both sides, each told the other's collider). Layers set to ignore each other do neither.
using System;
using System.Collections.Generic;
using UnityEngine.Internal;

namespace UnityEngine
{
	public enum CollisionFlags
	{
		None = 0, Sides = 1, Above = 2, Below = 4
	}

	public struct LayerMask
	{
		static readonly List<string> s_Names = new List<string>
		{
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", ""
		};

		int m_Mask;

		public static implicit operator int(LayerMask mask) { return mask.m_Mask; }
		public static implicit operator LayerMask(int intVal) { LayerMask m = new LayerMask(); m.m_Mask = intVal; return m; }

		// The game's own layer names get the user layers (8 and up) in the order they are first asked for,
		// as the project's layer settings would hold them.
		public static int NameToLayer(string layerName)
		{
			if (string.IsNullOrEmpty(layerName)) return -1;
			int i = s_Names.IndexOf(layerName);
			if (i >= 0) return i;
			if (s_Names.Count >= 32) return -1;
			s_Names.Add(layerName);
			return s_Names.Count - 1;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public abstract class Collider : Component
	{
		bool m_Enabled = true;

		// Every collider made, for the moves and the triggers (destroyed ones are dropped when met).
		internal static readonly List<Collider> s_All = new List<Collider>();

		protected Collider()
		{
			s_All.Add(this);
		}

		internal bool IsLive
		{
			get { return !m_Destroyed && m_Enabled && m_GameObject != null && m_GameObject.m_InWorld && m_GameObject.activeInHierarchy; }
		}

		// A body: a CharacterController, or a collider with a Rigidbody on it or above it.
		internal bool IsBody
		{
			get { return this is CharacterController || attachedRigidbody != null; }
		}

		public bool enabled
		{
			get { return m_Enabled; }
			set { m_Enabled = value; }
		}

		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody
		{
			get { return GetComponentInParent<Rigidbody>(); }
		}

		// The box the collider covers, in its own space (center, half size).
		internal virtual void LocalBox(out Vector3 center, out Vector3 extents)
		{
			center = Vector3.zero;
			extents = Vector3.zero;
		}

		public Bounds bounds
		{
			get
			{
				Vector3 c, e;
				LocalBox(out c, out e);
				Bounds b = new Bounds(transform.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.TransformPoint(c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
				return b;
			}
		}

		// Ray against the collider's box, in the collider's space.
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = new RaycastHit();
			Vector3 c, e;
			LocalBox(out c, out e);
			Vector3 o = transform.InverseTransformPoint(ray.origin) - c;
			Vector3 d = transform.InverseTransformPoint(ray.origin + ray.direction) - c - o;
			float tMin = 0f, tMax = float.MaxValue;
			int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-9f)
				{
					if (o[i] < -e[i] || o[i] > e[i]) return false;
					continue;
				}
				float t1 = (-e[i] - o[i]) / d[i], t2 = (e[i] - o[i]) / d[i];
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
				if (t1 > tMin) { tMin = t1; axis = i; }
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			Vector3 point = ray.origin + ray.direction * tMin;
			float distance = (point - ray.origin).magnitude;
			if (distance > maxDistance) return false;
			Vector3 n = Vector3.zero;
			if (axis >= 0) n[axis] = d[axis] > 0f ? -1f : 1f;
			hitInfo.point = point;
			hitInfo.normal = transform.TransformDirection(n);
			hitInfo.distance = distance;
			hitInfo.collider = this;
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; }

		public BoxCollider()
		{
			size = Vector3.one;
		}

		internal override void LocalBox(out Vector3 c, out Vector3 e)
		{
			c = center;
			e = size * 0.5f;
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; }

		public SphereCollider()
		{
			radius = 0.5f;
		}

		internal override void LocalBox(out Vector3 c, out Vector3 e)
		{
			c = center;
			e = Vector3.one * radius;
		}
	}

	public class CapsuleCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; }
		public float height { get; set; }
		public int direction { get; set; }

		public CapsuleCollider()
		{
			radius = 0.5f;
			height = 2f;
			direction = 1;
		}

		internal override void LocalBox(out Vector3 c, out Vector3 e)
		{
			c = center;
			e = Vector3.one * radius;
			e[direction] = Math.Max(radius, height * 0.5f);
		}
	}

	public class CharacterController : Collider
	{
		public float radius { get; set; }
		public float height { get; set; }
		public Vector3 center { get; set; }
		public float slopeLimit { get; set; }
		public float stepOffset { get; set; }
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }

		public CharacterController()
		{
			radius = 0.5f;
			height = 2f;
			slopeLimit = 45f;
			stepOffset = 0.3f;
		}

		internal override void LocalBox(out Vector3 c, out Vector3 e)
		{
			c = center;
			e = new Vector3(radius, Math.Max(radius, height * 0.5f), radius);
		}

		public CollisionFlags Move(Vector3 motion)
		{
			// Moving down, it first stops on the top of a solid collider under the feet (a thin ground is not
			// passed through in one step), then is pushed out of what it still meets.
			Vector3 from = transform.position;
			Vector3 to = from + motion;
			if (motion.y < 0f)
			{
				Ray down = new Ray(new Vector3(to.x, from.y + stepOffset, to.z), Vector3.down);
				foreach (RaycastHit hit in Physics.RaycastAll(down, stepOffset - motion.y))
				{
					if (hit.collider.isTrigger || hit.collider is CharacterController || hit.collider.transform.IsChildOf(transform)) continue;
					to.y = hit.point.y;
					break;
				}
			}
			transform.position = to;
			velocity = Time.deltaTime > 0f ? motion / Time.deltaTime : Vector3.zero;
			collisionFlags = Physics.PushOut(this);
			isGrounded = (collisionFlags & CollisionFlags.Below) != 0;
			return collisionFlags;
		}

		public bool SimpleMove(Vector3 speed)
		{
			Move(new Vector3(speed.x, 0f, speed.z) * Time.deltaTime);
			return true;
		}
	}

	public class Rigidbody : Component
	{
		public bool useGravity { get; set; }

		public Rigidbody()
		{
			useGravity = true;
		}
	}

	public sealed class Physics
	{
		public const int DefaultRaycastLayers = -5;
		public const int IgnoreRaycastLayer = 4;
		public const int AllLayers = -1;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		static readonly HashSet<int> s_IgnoredLayers = new HashSet<int>();
		static readonly HashSet<(Collider, Collider)> s_IgnoredPairs = new HashSet<(Collider, Collider)>();
		static readonly HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			int key = Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2);
			if (ignore) s_IgnoredLayers.Add(key);
			else s_IgnoredLayers.Remove(key);
		}

		public static bool GetIgnoreLayerCollision(int layer1, int layer2)
		{
			return s_IgnoredLayers.Contains(Math.Min(layer1, layer2) * 32 + Math.Max(layer1, layer2));
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2) { IgnoreCollision(collider1, collider2, true); }
		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
		{
			if (collider1 == null || collider2 == null) return;
			if (ignore) { s_IgnoredPairs.Add((collider1, collider2)); s_IgnoredPairs.Add((collider2, collider1)); }
			else { s_IgnoredPairs.Remove((collider1, collider2)); s_IgnoredPairs.Remove((collider2, collider1)); }
		}

		internal static void Reset()
		{
			s_IgnoredLayers.Clear();
			s_IgnoredPairs.Clear();
			s_Touching.Clear();
			Collider.s_All.Clear();
			s_Frame.Clear();
			s_FrameCount = -1;
		}

		static bool Ignores(Collider a, Collider b)
		{
			return GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer) || s_IgnoredPairs.Contains((a, b));
		}

		static bool SameBody(Collider a, Collider b)
		{
			Transform ta = a.transform, tb = b.transform;
			return ta == tb || ta.IsChildOf(tb) || tb.IsChildOf(ta);
		}

		// The live colliders of this frame with their boxes (made once a frame, by the triggers' pass).
		sealed class Entry
		{
			internal Collider collider;
			internal Bounds bounds;
			internal bool isBody;
		}

		static List<Entry> s_Frame = new List<Entry>();
		static int s_FrameCount = -1;

		static List<Entry> Frame()
		{
			if (s_FrameCount == Time.frameCount) return s_Frame;
			s_FrameCount = Time.frameCount;
			Collider.s_All.RemoveAll(c => c.m_Destroyed);
			s_Frame = new List<Entry>();
			foreach (Collider c in Collider.s_All)
				if (c.IsLive && !UnderCamera(c.transform)) s_Frame.Add(new Entry { collider = c, bounds = c.bounds, isBody = c.IsBody });
			s_Frame.Sort((x, y) => x.bounds.min.x.CompareTo(y.bounds.min.x));
			return s_Frame;
		}

		// A collider under a camera is a UI widget's (NGUI keeps its widgets under the UI camera, on a layer
		// the project's collision matrix keeps apart from the world): it takes rays, not triggers or pushes.
		static bool UnderCamera(Transform t)
		{
			for (; t != null; t = t.parent)
				foreach (Component c in t.m_GameObject.m_Components)
					if (c is Camera && !c.m_Destroyed) return true;
			return false;
		}

		// Pushes the controller out of the static world: up onto a box whose top is below its middle,
		// else along the shortest way out; what it is pushed up from is below it.
		internal static CollisionFlags PushOut(CharacterController controller)
		{
			CollisionFlags flags = CollisionFlags.None;
			if (!controller.IsLive) return flags;
			foreach (Entry e in Frame())
			{
				Collider other = e.collider;
				if (other.isTrigger || e.isBody || other.m_Destroyed || !other.IsLive || other.GetComponents<CharacterController>().Length > 0
					|| SameBody(controller, other) || Ignores(controller, other)) continue;
				Bounds mine = controller.bounds, theirs = other.bounds;
				if (!mine.Intersects(theirs)) continue;
				Vector3 push = Vector3.zero;
				float best = float.MaxValue;
				if (mine.center.y >= theirs.max.y)
				{
					// Standing on it: its top is below the controller's middle.
					push.y = theirs.max.y - mine.min.y;
				}
				else for (int axis = 0; axis < 3; axis++)
				{
					float up = theirs.max[axis] - mine.min[axis], down = mine.max[axis] - theirs.min[axis];
					if (up < best) { best = up; push = Vector3.zero; push[axis] = up; }
					if (down < best) { best = down; push = Vector3.zero; push[axis] = -down; }
				}
				controller.transform.position += push;
				if (push.y > 0f) flags |= CollisionFlags.Below;
				else if (push.y < 0f) flags |= CollisionFlags.Above;
				else flags |= CollisionFlags.Sides;
			}
			return flags;
		}

		// The triggers of this frame: enter, stay and exit between a trigger and a body's collider
		// (boxes swept along x).
		internal static void Simulate()
		{
			s_FrameCount = -1;
			List<Entry> live = Frame();
			HashSet<(Collider, Collider)> now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < live.Count; i++)
			{
				Entry a = live[i];
				float end = a.bounds.max.x;
				for (int j = i + 1; j < live.Count && live[j].bounds.min.x <= end; j++)
				{
					Entry b = live[j];
					if (!a.collider.isTrigger && !b.collider.isTrigger) continue;
					if (!a.isBody && !b.isBody) continue;
					if (!a.bounds.Intersects(b.bounds) || SameBody(a.collider, b.collider) || Ignores(a.collider, b.collider)) continue;
					now.Add(a.collider.isTrigger ? (a.collider, b.collider) : (b.collider, a.collider));
				}
			}
			foreach ((Collider, Collider) pair in now)
			{
				string message = s_Touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter";
				Tell(pair.Item1, pair.Item2, message);
			}
			foreach ((Collider, Collider) pair in s_Touching)
				if (!now.Contains(pair) && !pair.Item1.m_Destroyed && !pair.Item2.m_Destroyed) Tell(pair.Item1, pair.Item2, "OnTriggerExit");
			s_Touching.Clear();
			s_Touching.UnionWith(now);
		}

		// Both sides are told, each with the other's collider (and a body's object besides its collider's).
		static void Tell(Collider a, Collider b, string message)
		{
			if (a.IsLive && b.IsLive) Messages.Send(a.gameObject, message, b);
			if (a.IsLive && b.IsLive) Messages.Send(b.gameObject, message, a);
			Rigidbody body = b.attachedRigidbody;
			if (body != null && body.gameObject != b.gameObject && a.IsLive && b.IsLive) Messages.Send(body.gameObject, message, a);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			foreach (GameObject go in Engine.Objects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Component c in go.m_Components)
				{
					Collider col = c as Collider;
					RaycastHit hit;
					if (col != null && !col.m_Destroyed && col.enabled && col.Raycast(ray, out hit, distance)) hits.Add(hit);
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits.ToArray();
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit[] hits = RaycastAll(ray, distance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return RaycastAll(ray, distance, layerMask).Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
		{
			return Raycast(new Ray(origin, direction), distance, layerMask);
		}
	}
}
