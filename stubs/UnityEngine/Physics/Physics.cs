// Stand-in for Unity's UnityEngine: Physics queries and simulation step, RaycastHit, LayerMask.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }

		public Rigidbody rigidbody
		{
			get { return collider != null ? collider.attachedRigidbody : null; }
		}

		// As Unity: the rigidbody's transform if there is one, else the collider's.
		public Transform transform
		{
			get
			{
				if (collider == null) return null;
				Rigidbody rb = rigidbody;
				return rb != null ? rb.transform : collider.transform;
			}
		}
	}

	public struct LayerMask
	{
		static readonly string[] names = new string[32];

		static LayerMask()
		{
			// Only layer 0 is named here. Unity also names its built-in layers TransparentFX,
			// Ignore Raycast, Water and UI, so NameToLayer gives -1 for those names unless the
			// host sets them with SetLayerName.
			names[0] = "Default";
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < names.Length; i++)
				if (names[i] != null && names[i] == layerName) return i;
			return -1;
		}

		// Host: name a user layer (8..31) as the game's project settings did.
		public static void SetLayerName(int layer, string layerName)
		{
			names[layer] = layerName;
		}
	}

	public static class Physics
	{
		public const int IgnoreRaycastLayer = 1 << 2;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
		public const int AllLayers = ~0;

		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		public static int solverIterationCount = 6;
		public static float sleepVelocity = 0.15f;
		public static float sleepAngularVelocity = 0.14f;

		static readonly HashSet<long> ignored = new HashSet<long>();
		static readonly HashSet<int> ignoredLayers = new HashSet<int>();
		static Dictionary<long, Contact> touching = new Dictionary<long, Contact>();

		class Contact
		{
			public Collider a, b;
			public bool trigger;
		}

		static long PairKey(Collider a, Collider b)
		{
			int x = a.GetInstanceID(), y = b.GetInstanceID();
			if (x > y) { int t = x; x = y; y = t; }
			return ((long)x << 32) | (uint)y;
		}

		public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore = true)
		{
			if (collider1 == null || collider2 == null) return;
			long key = PairKey(collider1, collider2);
			if (ignore) ignored.Add(key);
			else ignored.Remove(key);
		}

		// The layer collision matrix (the project's settings): layers that neither collide nor trigger.
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			foreach (int key in new[] { layer1 * 32 + layer2, layer2 * 32 + layer1 })
				if (ignore) ignoredLayers.Add(key);
				else ignoredLayers.Remove(key);
		}

		// ---- queries ----

		static float Axis(Vector3 v, int i) { return i == 0 ? v.x : (i == 1 ? v.y : v.z); }

		static Vector3 AxisVector(int i, float sign)
		{
			return new Vector3(i == 0 ? sign : 0f, i == 1 ? sign : 0f, i == 2 ? sign : 0f);
		}

		// Slab test of a ray (unit direction) against a box grown by `grow`. A ray starting inside the box misses it (as Unity).
		static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float dist, out Vector3 normal)
		{
			dist = 0f;
			normal = Vector3.zero;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			int axis = -1;
			float sign = 0f;
			for (int i = 0; i < 3; i++)
			{
				float oi = Axis(o, i), di = Axis(d, i), lo = Axis(min, i), hi = Axis(max, i);
				if (Mathf.Abs(di) < 1e-9f)
				{
					if (oi < lo || oi > hi) return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di, s = -1f;
				if (t1 > t2) { float t = t1; t1 = t2; t2 = t; s = 1f; }
				if (t1 > tmin) { tmin = t1; axis = i; sign = s; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin <= 0f) return false;
			dist = tmin;
			normal = AxisVector(axis, sign);
			return true;
		}

		/// <summary>
		/// Each collider is tested as its world axis-aligned bounds box, grown on every side by the
		/// radius for sphere casts, unlike Unity, which casts against the collider's real shape.
		/// For a sphere cast, the reported point is the bounds point nearest to where the ray meets
		/// the grown box.
		/// </summary>
		internal static bool CastAgainst(Collider c, Vector3 origin, Vector3 dir, float radius, float maxDistance, out RaycastHit hit)
		{
			hit = new RaycastHit();
			Bounds b = c.WorldBounds();
			Vector3 grow = new Vector3(radius, radius, radius);
			float dist;
			Vector3 normal;
			if (!RayBox(origin, dir, b.min - grow, b.max + grow, out dist, out normal)) return false;
			if (dist > maxDistance) return false;
			Vector3 p = origin + dir * dist;
			if (radius > 0f) p = ClosestPoint(b, p);
			hit.collider = c;
			hit.point = p;
			hit.normal = normal;
			hit.distance = dist;
			return true;
		}

		static Vector3 ClosestPoint(Bounds b, Vector3 p)
		{
			Vector3 min = b.min, max = b.max;
			return new Vector3(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y), Mathf.Clamp(p.z, min.z, max.z));
		}

		static bool InMask(Collider c, int layerMask)
		{
			int layer = c.gameObject.layer;
			return (layerMask & (1 << layer)) != 0;
		}

		static List<Collider> Candidates(int layerMask)
		{
			List<Collider> list = new List<Collider>();
			for (int i = 0; i < Collider.all.Count; i++)
			{
				Collider c = Collider.all[i];
				if (c.IsLive && InMask(c, layerMask)) list.Add(c);
			}
			return list;
		}

		static RaycastHit[] CastAll(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask)
		{
			List<RaycastHit> hits = new List<RaycastHit>();
			if (direction.sqrMagnitude == 0f) return hits.ToArray();
			Vector3 dir = direction.normalized;
			foreach (Collider c in Candidates(layerMask))
			{
				RaycastHit h;
				if (CastAgainst(c, origin, dir, radius, maxDistance, out h)) hits.Add(h);
			}
			// RaycastAll and SphereCastAll return hits sorted nearest first here. Unity does not
			// guarantee any order.
			hits.Sort((x, y) => x.distance.CompareTo(y.distance));
			return hits.ToArray();
		}

		static bool CastFirst(Vector3 origin, Vector3 direction, float radius, float maxDistance, int layerMask, out RaycastHit hitInfo)
		{
			RaycastHit[] hits = CastAll(origin, direction, radius, maxDistance, layerMask);
			hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
			return hits.Length > 0;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastFirst(origin, direction, 0f, maxDistance, layerMask, out hitInfo);
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastFirst(ray.origin, ray.direction, 0f, maxDistance, layerMask, out hitInfo);
		}

		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(ray.origin, ray.direction, 0f, maxDistance, layerMask);
		}

		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(origin, direction, 0f, maxDistance, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers)
		{
			RaycastHit hit;
			return Linecast(start, end, out hit, layerMask);
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers)
		{
			Vector3 d = end - start;
			return CastFirst(start, d, 0f, d.magnitude, layerMask, out hitInfo);
		}

		public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastFirst(origin, direction, radius, maxDistance, layerMask, out hitInfo);
		}

		public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
		{
			return CastAll(origin, direction, radius, maxDistance, layerMask);
		}

		/// <summary>
		/// Overlap is measured against each collider's axis-aligned bounds box, not its real shape
		/// as in Unity, so a sphere near the corner of a rotated or round collider can count as
		/// overlapping here.
		/// </summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
		{
			List<Collider> result = new List<Collider>();
			foreach (Collider c in Candidates(layerMask))
			{
				Bounds b = c.WorldBounds();
				if ((ClosestPoint(b, position) - position).sqrMagnitude <= radius * radius) result.Add(c);
			}
			return result.ToArray();
		}

		public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers)
		{
			return OverlapSphere(position, radius, layerMask).Length > 0;
		}

		// ---- simulation ----

		// Called once per FixedUpdate by the host loop.
		internal static void EngineStep(float dt)
		{
			SpringJoint.ApplyAll();
			foreach (Rigidbody rb in Rigidbody.all.ToArray())
				if (rb != null && rb.gameObject.activeInHierarchy) rb.Step(dt);
			DetectContacts();
		}

		static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x <= bmax.x && bmin.x <= amax.x && amin.y <= bmax.y && bmin.y <= amax.y && amin.z <= bmax.z && bmin.z <= amax.z;
		}

		static void DetectContacts()
		{
			List<Collider> live = Candidates(AllLayers);
			int n = live.Count;
			Bounds[] bounds = new Bounds[n];
			Rigidbody[] bodies = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				bounds[i] = live[i].WorldBounds();
				bodies[i] = live[i].attachedRigidbody;
			}
			Dictionary<long, Contact> now = new Dictionary<long, Contact>();
			for (int i = 0; i < n; i++)
			{
				for (int j = i + 1; j < n; j++)
				{
					Rigidbody ra = bodies[i], rb = bodies[j];
					if (ra == null && rb == null) continue;
					if (ra != null && ra == rb) continue;
					Collider a = live[i], b = live[j];
					bool trigger = a.isTrigger || b.isTrigger;
					// Collisions need a non-kinematic body, triggers any body (as Unity).
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					long key = PairKey(a, b);
					if (ignored.Contains(key) || ignoredLayers.Contains(a.gameObject.layer * 32 + b.gameObject.layer)) continue;
					if (!Overlap(bounds[i], bounds[j])) continue;
					if (!trigger && ra != null && !ra.isKinematic && (rb == null || rb.isKinematic))
						PushOut(ra, bounds[i], bounds[j]);
					else if (!trigger && rb != null && !rb.isKinematic && (ra == null || ra.isKinematic))
						PushOut(rb, bounds[j], bounds[i]);
					else if (!trigger)
						PushApart(ra, rb, bounds[i], bounds[j]);
					Contact c = new Contact();
					c.a = a;
					c.b = b;
					c.trigger = trigger;
					now[key] = c;
				}
			}
			Dictionary<long, Contact> before = touching;
			touching = now;
			foreach (KeyValuePair<long, Contact> kv in before)
			{
				Contact prev = kv.Value;
				Contact cur;
				if (now.TryGetValue(kv.Key, out cur) && cur.trigger == prev.trigger) continue;
				Notify(prev, prev.trigger ? "OnTriggerExit" : "OnCollisionExit", false);
			}
			foreach (KeyValuePair<long, Contact> kv in now)
			{
				Contact prev;
				bool stay = before.TryGetValue(kv.Key, out prev) && prev.trigger == kv.Value.trigger;
				if (kv.Value.trigger) Notify(kv.Value, stay ? "OnTriggerStay" : "OnTriggerEnter", true);
				else Notify(kv.Value, stay ? "OnCollisionStay" : "OnCollisionEnter", true);
			}
		}

		// A non-kinematic body in a static or kinematic collider is pushed out along the axis of least penetration (never
		// along a frozen axis) and its velocity into it is cancelled. No spin and no joints from contacts.
		static void PushOut(Rigidbody body, Bounds self, Bounds other)
		{
			int axis;
			float move;
			if (!LeastOverlap(body.constraints, self, other, out axis, out move)) return;
			body.transform.position += AxisVector(axis, move);
			float inward = Axis(body.velocity, axis);
			if (inward * move < 0f)
				body.velocity -= AxisVector(axis, inward);
		}

		// Two overlapping non-kinematic bodies are pushed apart, each by half, along the axis of least penetration (frozen
		// for neither), and each one's velocity along it toward the other is cancelled.
		static void PushApart(Rigidbody a, Rigidbody b, Bounds ab, Bounds bb)
		{
			int axis;
			float move;
			if (!LeastOverlap(a.constraints | b.constraints, ab, bb, out axis, out move)) return;
			a.transform.position += AxisVector(axis, move * 0.5f);
			b.transform.position -= AxisVector(axis, move * 0.5f);
			float inA = Axis(a.velocity, axis), inB = Axis(b.velocity, axis);
			if (inA * move < 0f)
				a.velocity -= AxisVector(axis, inA);
			if (inB * move > 0f)
				b.velocity -= AxisVector(axis, inB);
		}

		// The free axis along which self overlaps other least, and the move that takes self out of other along it.
		static bool LeastOverlap(RigidbodyConstraints frozen, Bounds self, Bounds other, out int axis, out float move)
		{
			axis = -1;
			move = 0f;
			float best = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				if ((frozen & (RigidbodyConstraints)(2 << i)) != 0) continue;
				float back = Axis(self.max, i) - Axis(other.min, i), forth = Axis(other.max, i) - Axis(self.min, i);
				if (Mathf.Min(back, forth) < best)
				{
					best = Mathf.Min(back, forth);
					axis = i;
					move = back < forth ? -back : forth;
				}
			}
			return axis >= 0 && best > 0f;
		}

		static void Notify(Contact c, string message, bool withContacts)
		{
			// A destroyed side ends the contact silently (its handlers are gone).
			if (c.a == null || c.b == null) return;
			Send(c.a, message, c.trigger ? (object)c.b : MakeCollision(c.a, c.b, withContacts));
			if (c.a != null && c.b != null)
				Send(c.b, message, c.trigger ? (object)c.a : MakeCollision(c.b, c.a, withContacts));
		}

		static Collision MakeCollision(Collider self, Collider other, bool withContacts)
		{
			Collision col = new Collision();
			col.collider = other;
			Rigidbody rs = self.attachedRigidbody;
			Rigidbody ro = other.attachedRigidbody;
			col.relativeVelocity = (ro != null ? ro.velocity : Vector3.zero) - (rs != null ? rs.velocity : Vector3.zero);
			if (withContacts)
			{
				Bounds a = self.WorldBounds(), b = other.WorldBounds();
				Vector3 lo = Vector3.Max(a.min, b.min), hi = Vector3.Min(a.max, b.max);
				// Normal along the axis of least penetration, pointing from the other toward self.
				Vector3 pen = hi - lo;
				int axis = 0;
				if (pen.y < Axis(pen, axis)) axis = 1;
				if (pen.z < Axis(pen, axis) && Axis(a.size, 2) > 0f && Axis(b.size, 2) > 0f) axis = 2;
				float sign = Axis(a.center, axis) >= Axis(b.center, axis) ? 1f : -1f;
				// Only one contact point is built, at the centre of the two bounds boxes' overlap.
				// Unity reports the real contact points of the shapes.
				ContactPoint cp = new ContactPoint();
				cp.point = (lo + hi) * 0.5f;
				cp.normal = AxisVector(axis, sign);
				cp.thisCollider = self;
				cp.otherCollider = other;
				col.contacts = new ContactPoint[] { cp };
			}
			return col;
		}

		static void Send(Collider self, string message, object arg)
		{
			if (self == null) return;
			GameObject go = self.gameObject;
			go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
			Rigidbody rb = self.attachedRigidbody;
			if (rb != null && go != null && rb.gameObject != go)
				rb.gameObject.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
		}
	}
}
