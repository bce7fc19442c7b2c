// Stand-in for the engine's physics, in its plainest working form: Rigidbody integrates velocity and forces,
// colliders are boxes in world space, overlaps that start, keep or stop send the trigger and collision
// messages, solid overlaps of a moving body are pushed apart, and Physics.Raycast tests the boxes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
	public enum RigidbodyInterpolation { None, Interpolate }
	[Flags] public enum RigidbodyConstraints { FreezeRotation = 112 }

	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "", "" };
		public static int NameToLayer(string name) { return Array.IndexOf(names, name); }
		/// <summary>The host names its scenes' user layers (8 to 31).</summary>
		public static void Define(int layer, string name) { names[layer] = name; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { for (var t = transform; t != null; t = t.parent) { var r = t.GetComponent<Rigidbody>(); if (r != null) return r; } return null; } }
		/// <summary>The collider's box in world space (axis aligned around its turned corners).</summary>
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public override Bounds bounds
		{
			get
			{
				Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), max = -min;
				for (int i = 0; i < 8; i++)
				{
					var c = transform.TransformPoint(center + Vector3.Scale(size * 0.5f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1)));
					min = Vector3.Min(min, c); max = Vector3.Max(max, c);
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}
	}

	public sealed class Rigidbody : Component
	{
		internal Vector3 force, torque;
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool useGravity = true, isKinematic, detectCollisions = true, freezeRotation;
		public RigidbodyInterpolation interpolation;
		public RigidbodyConstraints constraints;
		public Vector3 centerOfMass;
		public Vector3 worldCenterOfMass { get { return transform.TransformPoint(centerOfMass); } }

		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			if (isKinematic) return;
			switch (mode)
			{
				case ForceMode.Force: force += f; break;
				case ForceMode.Acceleration: force += f * mass; break;
				case ForceMode.Impulse: velocity += f / mass; break;
				case ForceMode.VelocityChange: velocity += f; break;
			}
		}
		public void AddTorque(Vector3 t, ForceMode mode)
		{
			if (isKinematic) return;
			// Torque here is divided by a box inertia built from the solid colliders' sizes, not
			// by the inertia tensor Unity computes from the shapes.
			if (mode == ForceMode.Force) torque += t; else if (mode == ForceMode.Acceleration) torque += t * mass;
			else angularVelocity += mode == ForceMode.Impulse ? Inertia(t) : t;
		}
		public void AddForceAtPosition(Vector3 f, Vector3 pos) { AddForceAtPosition(f, pos, ForceMode.Force); }
		public void AddForceAtPosition(Vector3 f, Vector3 pos, ForceMode mode)
		{
			AddForce(f, mode);
			AddTorque(Vector3.Cross(pos - worldCenterOfMass, f), mode);
		}
		public Vector3 GetPointVelocity(Vector3 worldPoint) { return velocity + Vector3.Cross(angularVelocity, worldPoint - worldCenterOfMass); }

		/// <summary>Turns a torque into a change of angular velocity by a box inertia from the colliders' size.</summary>
		internal Vector3 Inertia(Vector3 t)
		{
			var cols = gameObject.GetComponentsInChildren<Collider>().Where(c => !c.isTrigger).ToList();
			var size = cols.Count == 0 ? Vector3.one : cols.Select(c => c.bounds.size).Aggregate(Vector3.Max);
			float i = Mathf.Max(0.1f, mass * (size.sqrMagnitude) / 12f);
			return t / i;
		}

		internal void Integrate(float dt)
		{
			if (isKinematic) { force = torque = Vector3.zero; return; }
			if (useGravity) velocity += Physics.gravity * dt;
			velocity += force / mass * dt;
			angularVelocity += Inertia(torque) * dt;
			force = torque = Vector3.zero;
			velocity *= 1f / (1f + drag * dt);
			angularVelocity *= 1f / (1f + angularDrag * dt);
			if (freezeRotation || (constraints & RigidbodyConstraints.FreezeRotation) == RigidbodyConstraints.FreezeRotation) angularVelocity = Vector3.zero;
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
			var com = worldCenterOfMass;
			transform.position += velocity * dt;
			float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
			if (angle > 0)
			{
				var q = Quaternion.AngleAxis(angle, angularVelocity.normalized);
				transform.rotation = q * transform.rotation;
				transform.position += com + velocity * dt - worldCenterOfMass;
			}
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
	}

	public struct ContactPoint
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public Collider thisCollider { get; set; }
		public Collider otherCollider { get; set; }
	}

	public sealed class Collision
	{
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }
		public Collider collider { get; internal set; }
		public GameObject gameObject { get { return collider.gameObject; } }
	}

	public static class Physics
	{
		public const int DefaultRaycastLayers = ~4;
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		internal static void Reset() { touching.Clear(); gravity = new Vector3(0, -9.81f, 0); }

		static List<Collider> Active() { return Engine.Objects.SelectMany(g => g.components).OfType<Collider>().Where(c => c.enabled).ToList(); }

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance) { return Raycast(origin, direction, out hit, distance, DefaultRaycastLayers); }
		/// <summary>The nearest solid box along the ray, on the layers of the mask (of equally near ones, the last).</summary>
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float distance, int layerMask)
		{
			var hits = RaycastAll(origin, direction, distance, layerMask);
			hit = hits.Length == 0 ? new RaycastHit() : hits.Aggregate((best, h) => h.distance <= best.distance ? h : best);
			return hits.Length > 0;
		}

		/// <summary>Every solid box along the ray, on the layers of the mask, in no particular order.</summary>
		public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			var dir = direction.normalized;
			var hits = new List<RaycastHit>();
			// Trigger colliders are never hit here, while Unity's queries hit them by default.
			foreach (var c in Active())
				if (!c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0 && RayBox(origin, dir, c.bounds, out float t, out Vector3 n) && t <= distance)
					hits.Add(new RaycastHit { point = origin + dir * t, normal = n, distance = t, collider = c });
			return hits.ToArray();
		}

		static bool RayBox(Vector3 o, Vector3 d, Bounds b, out float tHit, out Vector3 normal)
		{
			float tMin = 0, tMax = float.MaxValue; normal = Vector3.up; tHit = 0;
			Vector3 min = b.min, max = b.max;
			for (int a = 0; a < 3; a++)
			{
				if (Math.Abs(d[a]) < 1e-8f) { if (o[a] < min[a] || o[a] > max[a]) return false; continue; }
				float t1 = (min[a] - o[a]) / d[a], t2 = (max[a] - o[a]) / d[a];
				var n = Vector3.zero; n[a] = -Math.Sign(d[a]);
				if (t1 > t2) { var x = t1; t1 = t2; t2 = x; }
				if (t1 > tMin) { tMin = t1; normal = n; }
				tMax = Math.Min(tMax, t2);
				if (tMin > tMax) return false;
			}
			// A ray starting inside a box hits it at distance 0 here, whereas Unity does not
			// report colliders that contain the ray's origin.
			tHit = tMin;
			return true;
		}

		/// <summary>One fixed step: bodies move, solid overlaps are pushed apart, contact messages are sent.</summary>
		internal static void Simulate(float dt)
		{
			var bodies = Engine.Objects.SelectMany(g => g.components).OfType<Rigidbody>().ToList();
			foreach (var r in bodies) r.Integrate(dt);
			var cols = Active();
			var now = new HashSet<(Collider, Collider)>();
			var velocities = new Dictionary<(Collider, Collider), Vector3>();
			var hitterFirst = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < cols.Count; i++)
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || ra == rb) continue;
					Bounds ba = a.bounds, bb = b.bounds;
					if (!Overlap(ba, bb, 0.01f)) continue;
					now.Add((a, b));
					velocities[(a, b)] = (ra == null ? Vector3.zero : ra.velocity) - (rb == null ? Vector3.zero : rb.velocity);
					if ((rb == null ? 0 : rb.velocity.sqrMagnitude) > (ra == null ? 0 : ra.velocity.sqrMagnitude)) hitterFirst.Add((a, b));
					if (!a.isTrigger && !b.isTrigger) Separate(a, b, ra, rb, ba, bb, dt);
				}
			// the faster body of a pair (the one that hit) hears of the contact first
			foreach (var p in now) if (hitterFirst.Contains(p)) Notify(p.Item2, p.Item1, touching.Contains(p) ? "Stay" : "Enter", -velocities[p]); else Notify(p.Item1, p.Item2, touching.Contains(p) ? "Stay" : "Enter", velocities[p]);
			foreach (var p in touching.Where(p => !now.Contains(p)).ToList()) if (p.Item1 && p.Item2) Notify(p.Item1, p.Item2, "Exit", Vector3.zero);
			touching.Clear();
			touching.UnionWith(now);
		}

		static bool Overlap(Bounds a, Bounds b, float margin)
		{
			for (int i = 0; i < 3; i++) if (a.max[i] + margin < b.min[i] || b.max[i] + margin < a.min[i]) return false;
			return true;
		}

		/// <summary>Pushes the moving bodies apart along the axis of least overlap by their masses and stops them closing in;
		/// one resting on a body that does not move slides to a stop.</summary>
		static void Separate(Collider a, Collider b, Rigidbody ra, Rigidbody rb, Bounds ba, Bounds bb, float dt)
		{
			bool movesA = ra != null && !ra.isKinematic, movesB = rb != null && !rb.isKinematic;
			if (!movesA && !movesB) return;
			int axis = 0; float depth = float.MaxValue, sign = 1;
			for (int i = 0; i < 3; i++)
			{
				float d1 = ba.max[i] - bb.min[i], d2 = bb.max[i] - ba.min[i];
				if (d1 < depth) { depth = d1; axis = i; sign = -1; }
				if (d2 < depth) { depth = d2; axis = i; sign = 1; }
			}
			if (depth <= 0) return;
			var n = Vector3.zero; n[axis] = sign; // pushes a away from b
			// a's share of the push by the masses (the heavier body moves less); closing bodies go on together
			float shareA = !movesA ? 0 : !movesB ? 1 : rb.mass / (ra.mass + rb.mass);
			float va = movesA ? Vector3.Dot(ra.velocity, n) : 0, vb = movesB ? Vector3.Dot(rb.velocity, n) : 0, common = (1 - shareA) * va + shareA * vb;
			if (movesA) { ra.transform.position += n * depth * shareA; if (va < vb) ra.velocity += n * (common - va); }
			if (movesB) { rb.transform.position -= n * depth * (1 - shareA); if (va < vb) rb.velocity += n * (common - vb); }
			// a body sliding on one that does not move is slowed by friction (half its weight)
			if (axis == 1 && movesA != movesB)
			{
				var r = movesA ? ra : rb;
				var slide = new Vector3(r.velocity.x, 0, r.velocity.z);
				r.velocity -= slide * Mathf.Min(1, 0.5f * gravity.magnitude * dt / Mathf.Max(slide.magnitude, 1e-6f));
			}
		}

		static void Notify(Collider a, Collider b, string phase, Vector3 relVel)
		{
			bool trigger = a.isTrigger || b.isTrigger;
			var point = (a.bounds.center + b.bounds.center) * 0.5f;
			Send(a, b, trigger, phase, relVel, point);
			Send(b, a, trigger, phase, -relVel, point);
		}

		static void Send(Collider self, Collider other, bool trigger, string phase, Vector3 relVel, Vector3 point)
		{
			// The single contact point is the midpoint of the two box centres, not the touching
			// points Unity reports.
			object arg = trigger ? (object)other : new Collision
			{
				collider = other, relativeVelocity = relVel,
				contacts = new[] { new ContactPoint { point = point, normal = (self.bounds.center - other.bounds.center).normalized, thisCollider = self, otherCollider = other } }
			};
			string msg = (trigger ? "OnTrigger" : "OnCollision") + phase;
			var targets = new List<GameObject> { self.gameObject };
			var rb = self.attachedRigidbody;
			if (rb != null && rb.gameObject != self.gameObject) targets.Add(rb.gameObject);
			// Only started, active and enabled behaviours receive the message here, whereas Unity
			// also sends trigger and collision messages to disabled behaviours.
			foreach (var go in targets)
				foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
					if (mb.isActiveAndEnabled && mb.started) Messages.Send(mb, msg, arg);
		}
	}
}
