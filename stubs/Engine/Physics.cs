// Stand-in for Unity's engine (UnityEngine.Physics, Rigidbody, Collider, BoxCollider, Collision): 2D in the XY plane, box overlaps send enter messages once.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		static HashSet<long> sContacts = new HashSet<long>();

		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);

		internal static void Reset()
		{
			gravity = new Vector3(0, -9.81f, 0);
			sContacts.Clear();
		}

		// One fixed step: integrate bodies, then report pairs that began to overlap (one side needs a Rigidbody).
		internal static void Step()
		{
			// Only box colliders take part, overlapping bodies are never pushed apart, and no Stay
			// or Exit messages are sent, unlike Unity's 3D physics.
			List<Collider> cols = new List<Collider>();
			foreach (GameObject g in GameObject.sAll.ToArray())
			{
				if (g.mDead || !g.activeInHierarchy) continue;
				foreach (Component c in g.mComponents)
				{
					if (c is Rigidbody r) r.Integrate(Time.fixedDeltaTime);
					else if (c is BoxCollider k && k.enabled) cols.Add(k);
				}
			}
			int n = cols.Count;
			PhysicsBox[] box = new PhysicsBox[n];
			Rigidbody[] body = new Rigidbody[n];
			for (int i = 0; i < n; i++)
			{
				box[i] = ((BoxCollider)cols[i]).GetBox();
				body[i] = cols[i].attachedRigidbody;
			}
			HashSet<long> now = new HashSet<long>();
			List<Collider> enter = new List<Collider>();
			for (int i = 0; i < n; i++)
			{
				if ((object)body[i] == null) continue;
				for (int j = 0; j < n; j++)
				{
					// A pair of kinematic bodies with non-trigger colliders also reports
					// OnCollisionEnter here; Unity sends no collision messages for such a pair.
					if (j == i || ReferenceEquals(body[i], body[j]) || ((object)body[j] != null && j < i) || !box[i].Overlaps(box[j])) continue;
					long a = cols[i].GetInstanceID(), b = cols[j].GetInstanceID();
					long key = a < b ? (a << 32) | (uint)b : (b << 32) | (uint)a;
					if (now.Add(key) && !sContacts.Contains(key)) { enter.Add(cols[i]); enter.Add(cols[j]); }
				}
			}
			sContacts = now;
			for (int i = 0; i < enter.Count; i += 2)
			{
				bool trigger = enter[i].isTrigger || enter[i + 1].isTrigger;
				Notify(enter[i], enter[i + 1], trigger);
				Notify(enter[i + 1], enter[i], trigger);
			}
		}

		// To the collider's object and, when elsewhere, its Rigidbody's object.
		static void Notify(Collider self, Collider other, bool trigger)
		{
			object arg = trigger ? (object)other : new Collision(other);
			string message = trigger ? "OnTriggerEnter" : "OnCollisionEnter";
			PlayerLoop.Broadcast(self.mGameObject, message, arg);
			Rigidbody r = self.attachedRigidbody;
			if ((object)r != null && !ReferenceEquals(r.mGameObject, self.mGameObject)) PlayerLoop.Broadcast(r.mGameObject, message, arg);
		}
	}

	// A rectangle in world XY: centre, unit axes u and v, half extents.
	struct PhysicsBox
	{
		public float cx, cy, ux, uy, vx, vy, hx, hy;

		float Radius(float nx, float ny) { return hx * Math.Abs(ux * nx + uy * ny) + hy * Math.Abs(vx * nx + vy * ny); }
		bool Touch(PhysicsBox o, float nx, float ny) { return Math.Abs((o.cx - cx) * nx + (o.cy - cy) * ny) < Radius(nx, ny) + o.Radius(nx, ny); }
		public bool Overlaps(PhysicsBox o) { return Touch(o, ux, uy) && Touch(o, vx, vy) && Touch(o, o.ux, o.uy) && Touch(o, o.vx, o.vy); }
	}

	public class Rigidbody : Component
	{
		Vector3 mForce, mTorque;

		public float mass { get; set; } = 1f;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public bool useGravity { get; set; } = true;
		public bool isKinematic { get; set; }
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }

		public void AddForce(Vector3 force) { mForce += force; }
		public void AddTorque(Vector3 torque) { mTorque += torque; }

		internal void Integrate(float dt)
		{
			Vector3 force = mForce, torque = mTorque;
			mForce = mTorque = Vector3.zero;
			if (isKinematic) return;
			Vector3 v = velocity + force * (dt / mass);
			if (useGravity) v += Physics.gravity * dt;
			velocity = v * Math.Max(0f, 1f - drag * dt);
			// Inertia about z of the box collider (Unity's default 1 without one); spin capped at Unity's 7 rad/s.
			BoxCollider box = GetComponent<BoxCollider>();
			Vector3 s = box == null ? Vector3.one : Vector3.Scale(box.size, transform.lossyScale);
			float inertia = box == null ? 1f : mass * (s.x * s.x + s.y * s.y) / 12f;
			Vector3 w = angularVelocity;
			// Only the z part of torque and spin is used; Unity integrates rotation about all
			// three axes.
			if (inertia > 1e-6f) w.z += torque.z / inertia * dt;
			w.z = Math.Max(-7f, Math.Min(7f, w.z * Math.Max(0f, 1f - angularDrag * dt)));
			angularVelocity = w;
			Transform t = transform;
			t.position += velocity * dt;
			if (w.z != 0) t.rotation = Quaternion.Euler(0, 0, w.z * Mathf.Rad2Deg * dt) * t.rotation;
		}
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }

		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal PhysicsBox GetBox()
		{
			Transform t = transform;
			Quaternion r = t.rotation;
			Vector3 s = t.lossyScale, c = t.Point(center), u = r * Vector3.right, v = r * Vector3.up;
			// Position, rotation and size along z are dropped, so boxes at any depth can overlap;
			// Unity's BoxCollider is tested in three dimensions.
			return new PhysicsBox { cx = c.x, cy = c.y, ux = u.x, uy = u.y, vx = v.x, vy = v.y, hx = Math.Abs(s.x * size.x) / 2, hy = Math.Abs(s.y * size.y) / 2 };
		}
	}

	public class Collision
	{
		internal Collision(Collider other) { collider = other; }

		public Collider collider { get; private set; }
	}
}
