// Stand-in for Unity's UnityEngine: Rigidbody, ConstantForce, SpringJoint, Collision, ContactPoint and their enums.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode
	{
		Force = 0,
		Impulse = 1,
		VelocityChange = 2,
		Acceleration = 5
	}

	[Flags]
	public enum RigidbodyConstraints
	{
		None = 0,
		FreezePositionX = 2,
		FreezePositionY = 4,
		FreezePositionZ = 8,
		FreezeRotationX = 16,
		FreezeRotationY = 32,
		FreezeRotationZ = 64,
		FreezePosition = 14,
		FreezeRotation = 112,
		FreezeAll = 126
	}

	public class Rigidbody : Component
	{
		internal static readonly List<Rigidbody> all = new List<Rigidbody>();

		// the motion is the body's runtime state: a copy (Instantiate) starts at rest
		[NonSerialized] Vector3 linear = Vector3.zero;
		[NonSerialized] Vector3 angular = Vector3.zero;
		[NonSerialized] Vector3 pendingAccel = Vector3.zero, pendingVelocity = Vector3.zero;
		[NonSerialized] Vector3 pendingAngAccel = Vector3.zero, pendingAngVelocity = Vector3.zero;
		[NonSerialized] bool sleeping;

		public float mass = 1f;
		public float drag;
		public float angularDrag = 0.05f;
		bool gravityOn = true, kinematic;
		RigidbodyConstraints frozen = RigidbodyConstraints.None;
		/// <summary>
		/// Step never reads centerOfMass, so the body always turns about its transform's position;
		/// Unity turns a body about its center of mass.
		/// </summary>
		public Vector3 centerOfMass = Vector3.zero;
		public float maxAngularVelocity = 7f;

		internal override void OnEngineAdded()
		{
			if (!gameObject.isAsset && !all.Contains(this)) all.Add(this);
		}

		internal override void OnEngineRemoved()
		{
			all.Remove(this);
		}

		public Vector3 velocity
		{
			get { return linear; }
			set { linear = value; sleeping = false; }
		}

		public Vector3 angularVelocity
		{
			get { return angular; }
			set { angular = value; sleeping = false; }
		}

		// Changing how the body moves wakes it.
		public bool useGravity
		{
			get { return gravityOn; }
			set { gravityOn = value; sleeping = false; }
		}

		public bool isKinematic
		{
			get { return kinematic; }
			set { kinematic = value; sleeping = false; }
		}

		public RigidbodyConstraints constraints
		{
			get { return frozen; }
			set { frozen = value; sleeping = false; }
		}

		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: pendingAccel += force / m; break;
				case ForceMode.Acceleration: pendingAccel += force; break;
				case ForceMode.Impulse: pendingVelocity += force / m; break;
				default: pendingVelocity += force; break;
			}
			sleeping = false;
		}

		public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddForce(new Vector3(x, y, z), mode);
		}

		// Torque: the inertia is taken as the mass.
		public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
		{
			float m = mass > 0f ? mass : 1f;
			switch (mode)
			{
				case ForceMode.Force: pendingAngAccel += torque / m; break;
				case ForceMode.Acceleration: pendingAngAccel += torque; break;
				case ForceMode.Impulse: pendingAngVelocity += torque / m; break;
				default: pendingAngVelocity += torque; break;
			}
			sleeping = false;
		}

		public void AddTorque(float x, float y, float z, ForceMode mode = ForceMode.Force)
		{
			AddTorque(new Vector3(x, y, z), mode);
		}

		public void Sleep()
		{
			sleeping = true;
			linear = Vector3.zero;
			angular = Vector3.zero;
		}

		public bool IsSleeping()
		{
			return sleeping;
		}

		static Vector3 Freeze(Vector3 v, RigidbodyConstraints c, RigidbodyConstraints fx, RigidbodyConstraints fy, RigidbodyConstraints fz)
		{
			return new Vector3((c & fx) != 0 ? 0f : v.x, (c & fy) != 0 ? 0f : v.y, (c & fz) != 0 ? 0f : v.z);
		}

		internal void Step(float dt)
		{
			// A constant force pushes every step, so it keeps its body awake.
			ConstantForce cf = GetComponent<ConstantForce>();
			bool pushed = cf != null && cf.enabled && (cf.force != Vector3.zero || cf.torque != Vector3.zero);
			if (pushed)
				sleeping = false;
			if (isKinematic || sleeping)
			{
				pendingAccel = pendingVelocity = pendingAngAccel = pendingAngVelocity = Vector3.zero;
				return;
			}
			Vector3 accel = pendingAccel;
			Vector3 angAccel = pendingAngAccel;
			if (useGravity) accel += Physics.gravity;
			if (cf != null && cf.enabled)
			{
				float m = mass > 0f ? mass : 1f;
				accel += cf.force / m;
				// The constant force's torque is also divided by the mass, where Unity divides
				// torque by the body's inertia tensor.
				angAccel += cf.torque / m;
			}
			linear += pendingVelocity + accel * dt;
			angular += pendingAngVelocity + angAccel * dt;
			pendingAccel = pendingVelocity = pendingAngAccel = pendingAngVelocity = Vector3.zero;

			linear *= Mathf.Clamp01(1f - drag * dt);
			angular *= Mathf.Clamp01(1f - angularDrag * dt);
			if (angular.magnitude > maxAngularVelocity) angular = angular.normalized * maxAngularVelocity;
			linear = Freeze(linear, constraints, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ);
			angular = Freeze(angular, constraints, RigidbodyConstraints.FreezeRotationX, RigidbodyConstraints.FreezeRotationY, RigidbodyConstraints.FreezeRotationZ);

			// The position moves by velocity times dt with no collision test, so the body passes
			// through colliders; in Unity the physics engine stops it at them.
			transform.position = transform.position + linear * dt;
			float turn = angular.magnitude * Mathf.Rad2Deg * dt;
			if (turn > 0f) transform.rotation = Quaternion.AngleAxis(turn, angular.normalized) * transform.rotation;

			if (!pushed && linear.magnitude < Physics.sleepVelocity && angular.magnitude < Physics.sleepAngularVelocity)
				Sleep();
		}
	}

	public class ConstantForce : Behaviour
	{
		public Vector3 force = Vector3.zero;
		public Vector3 torque = Vector3.zero;
	}

	// A spring pulling the body toward its connected anchor, the world origin when nothing is connected (the game sets only its strength).
	public class SpringJoint : Component
	{
		internal static readonly List<SpringJoint> all = new List<SpringJoint>();

		public float spring = 2f;

		internal override void OnEngineAdded()
		{
			if (!gameObject.isAsset && !all.Contains(this)) all.Add(this);
		}

		internal override void OnEngineRemoved()
		{
			all.Remove(this);
		}

		internal static void ApplyAll()
		{
			foreach (SpringJoint j in all.ToArray())
				if (j != null && j.gameObject.activeInHierarchy) j.Apply();
		}

		void Apply()
		{
			Rigidbody body = GetComponent<Rigidbody>();
			if (body == null) return;
			Vector3 d = -transform.position;
			float len = d.magnitude;
			if (len < 1e-6f) return;
			Vector3 dir = d / len;
			// pulled by its stretch, damped (Unity's default damper, 0.2) by its closing speed
			Vector3 f = dir * (spring * len - 0.2f * Vector3.Dot(body.velocity, dir));
			if (f.sqrMagnitude == 0f) return;
			body.AddForce(f);
		}
	}

	public struct ContactPoint
	{
		public Vector3 point { get; internal set; }
		public Vector3 normal { get; internal set; }
		public Collider thisCollider { get; internal set; }
		public Collider otherCollider { get; internal set; }
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public Vector3 relativeVelocity { get; internal set; }
		public ContactPoint[] contacts { get; internal set; }

		public Collision()
		{
			contacts = new ContactPoint[0];
		}

		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}
}
