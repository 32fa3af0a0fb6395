// Stand-in for the Unity engine: plain 2D physics (bodies, axis-aligned colliders, spring joint, contacts and their messages).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1f;
		public bool isKinematic;
		public float mass = 1f;

		internal bool IsDynamic { get { return !isKinematic && gameObject.activeInHierarchy && gameObject.inScene; } }
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }

		internal Vector2 Centre { get { return transform.TransformPoint(offset); } }
	}

	/// <summary>Axis-aligned: the rotation of its transform is ignored.</summary>
	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);

		internal Vector2 HalfSize
		{
			get { Vector3 s = transform.lossyScale; return new Vector2(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y)) * 0.5f; }
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;

		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); }
		}
	}

	/// <summary>Pulls its body back to the anchor, a point in the space of the body's parent.</summary>
	public class SpringJoint2D : Behaviour
	{
		public Vector2 connectedAnchor;
		public float frequency = 1f;
		public float dampingRatio;
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
	}

	public class Collision2D
	{
		public GameObject gameObject;
		public Transform transform;
		public Collider2D collider;
		public Rigidbody2D rigidbody;
		public ContactPoint2D[] contacts;
	}

	public static class Physics2D
	{
		public static Vector2 gravity = new Vector2(0f, -9.81f);

		/// <summary>Pairs closer than this stay in contact, so a resting body makes one enter only.</summary>
		const float Skin = 0.01f;

		static HashSet<Tuple<Collider2D, Collider2D>> touching = new HashSet<Tuple<Collider2D, Collider2D>>();

		/// <summary>
		/// One step: dynamic bodies move by their velocity and gravity from where their transform
		/// is; pairs that begin to overlap send their enter messages, and solid ones are pushed apart.
		/// </summary>
		internal static void Simulate(float dt)
		{
			// Kinematic bodies are left out here, so their velocity never moves them. Unity still
			// moves a kinematic Rigidbody2D by its velocity, only without gravity or collision
			// response.
			foreach (Rigidbody2D body in Object.FindObjectsOfType<Rigidbody2D>().Where(b => b.IsDynamic))
			{
				Vector2 v = body.velocity + gravity * body.gravityScale * dt;
				SpringJoint2D spring = body.GetComponent<SpringJoint2D>();
				if (spring != null && spring.enabled)
				{
					Transform parent = body.transform.parent;
					// Unity reads connectedAnchor in world space, or in the connected body's
					// space, and this stub has no connected body. Here the anchor follows the
					// body's parent transform whenever there is a parent.
					Vector2 anchor = parent != null ? (Vector2)parent.TransformPoint(spring.connectedAnchor) : spring.connectedAnchor;
					Vector2 stretch = (Vector2)body.transform.position - anchor;
					float omega = 2f * Mathf.PI * spring.frequency;
					v += (-omega * omega * stretch - 2f * spring.dampingRatio * omega * v) * dt;
				}
				body.velocity = v;
				body.transform.position += (Vector3)(v * dt);
			}

			Collider2D[] colliders = Object.FindObjectsOfType<Collider2D>().Where(c => c.enabled).ToArray();
			HashSet<Tuple<Collider2D, Collider2D>> now = new HashSet<Tuple<Collider2D, Collider2D>>();
			// Only enter messages are ever queued. Unlike Unity, no OnCollisionStay2D,
			// OnCollisionExit2D, OnTriggerStay2D or OnTriggerExit2D follows while a pair stays in
			// contact or after it parts.
			List<Action> messages = new List<Action>();
			for (int i = 0; i < colliders.Length; i++)
			{
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider2D a = colliders[i], b = colliders[j];
					Rigidbody2D bodyA = a.attachedRigidbody, bodyB = b.attachedRigidbody;
					bool solid = !a.isTrigger && !b.isTrigger;
					if (bodyA == bodyB || (solid && !(bodyA != null && bodyA.IsDynamic) && !(bodyB != null && bodyB.IsDynamic))) continue;
					if (!Overlap(a, b, out Vector2 normal, out float depth, out Vector2 point) || depth < -Skin) continue;
					Tuple<Collider2D, Collider2D> pair = Tuple.Create(a, b);
					now.Add(pair);
					if (solid && depth > 0) Separate(bodyA, bodyB, normal, depth);
					if (touching.Contains(pair)) continue;
					if (solid)
					{
						messages.Add(() => Notify(a, "OnCollisionEnter2D", MakeCollision(b, point, normal)));
						messages.Add(() => Notify(b, "OnCollisionEnter2D", MakeCollision(a, point, -normal)));
					}
					else
					{
						messages.Add(() => Notify(a, "OnTriggerEnter2D", b));
						messages.Add(() => Notify(b, "OnTriggerEnter2D", a));
					}
				}
			}
			touching = now;
			foreach (Action message in messages) message();
		}

		static Collision2D MakeCollision(Collider2D other, Vector2 point, Vector2 normal)
		{
			Rigidbody2D body = other.attachedRigidbody;
			GameObject go = body != null ? body.gameObject : other.gameObject;
			// The collision carries a single contact point. Unity can report several for one pair,
			// such as two along a box edge.
			return new Collision2D
			{
				gameObject = go,
				transform = go.transform,
				collider = other,
				rigidbody = body,
				contacts = new[] { new ContactPoint2D { point = point, normal = normal } }
			};
		}

		static void Notify(Collider2D receiver, string message, object argument)
		{
			EngineHost.Send(receiver.gameObject, message, argument);
			Rigidbody2D body = receiver.attachedRigidbody;
			if (body != null && body.gameObject != receiver.gameObject) EngineHost.Send(body.gameObject, message, argument);
		}

		/// <summary>
		/// Pushes the dynamic bodies apart along the normal (from a to b); the approaching velocity
		/// goes into the other collider and passes by mass to the other body when it is dynamic.
		/// </summary>
		static void Separate(Rigidbody2D a, Rigidbody2D b, Vector2 normal, float depth)
		{
			bool dynamicA = a != null && a.IsDynamic, dynamicB = b != null && b.IsDynamic;
			float shareA = dynamicA && dynamicB ? b.mass / (a.mass + b.mass) : dynamicA ? 1f : 0f;
			if (dynamicA) a.transform.position -= (Vector3)(normal * depth * shareA);
			if (dynamicB) b.transform.position += (Vector3)(normal * depth * (1f - shareA));
			float speedA = dynamicA ? Vector2.Dot(a.velocity, normal) : 0f;
			float speedB = dynamicB ? Vector2.Dot(b.velocity, normal) : 0f;
			if (speedA - speedB <= 0f) return;
			float common = dynamicA && dynamicB ? (a.mass * speedA + b.mass * speedB) / (a.mass + b.mass) : 0f;
			if (dynamicA) a.velocity += normal * (common - speedA);
			if (dynamicB) b.velocity += normal * (common - speedB);
		}

		/// <summary>
		/// Overlap of two colliders: the normal points from a to b, depth is the penetration
		/// (negative when apart), point is the contact point nearest to both.
		/// </summary>
		static bool Overlap(Collider2D a, Collider2D b, out Vector2 normal, out float depth, out Vector2 point)
		{
			if (a is BoxCollider2D && b is CircleCollider2D)
			{
				bool hit = Overlap(b, a, out normal, out depth, out point);
				normal = -normal;
				return hit;
			}
			Vector2 ca = a.Centre, cb = b.Centre;
			if (a is CircleCollider2D circleA && b is CircleCollider2D circleB)
			{
				Vector2 d = cb - ca;
				float distance = d.magnitude;
				normal = distance > 1e-6f ? d / distance : Vector2.up;
				depth = circleA.WorldRadius + circleB.WorldRadius - distance;
				point = ca + normal * circleA.WorldRadius;
				return true;
			}
			if (a is CircleCollider2D circle && b is BoxCollider2D box)
			{
				Vector2 half = box.HalfSize;
				Vector2 closest = new Vector2(Mathf.Clamp(ca.x, cb.x - half.x, cb.x + half.x), Mathf.Clamp(ca.y, cb.y - half.y, cb.y + half.y));
				Vector2 d = closest - ca;
				float distance = d.magnitude;
				point = closest;
				if (distance > 1e-6f)
				{
					normal = d / distance;
					depth = circle.WorldRadius - distance;
					return true;
				}
				Vector2 inside = ca - cb;
				float exitX = half.x - Math.Abs(inside.x), exitY = half.y - Math.Abs(inside.y);
				normal = exitX < exitY ? new Vector2(-Mathf.Sign(inside.x), 0) : new Vector2(0, -Mathf.Sign(inside.y));
				depth = circle.WorldRadius + Math.Min(exitX, exitY);
				return true;
			}
			BoxCollider2D boxA = (BoxCollider2D)a, boxB = (BoxCollider2D)b;
			Vector2 halfA = boxA.HalfSize, halfB = boxB.HalfSize, delta = cb - ca;
			float overlapX = halfA.x + halfB.x - Math.Abs(delta.x), overlapY = halfA.y + halfB.y - Math.Abs(delta.y);
			normal = overlapX < overlapY ? new Vector2(Mathf.Sign(delta.x), 0) : new Vector2(0, Mathf.Sign(delta.y));
			depth = Math.Min(overlapX, overlapY);
			point = new Vector2(
				(Math.Max(ca.x - halfA.x, cb.x - halfB.x) + Math.Min(ca.x + halfA.x, cb.x + halfB.x)) * 0.5f,
				(Math.Max(ca.y - halfA.y, cb.y - halfB.y) + Math.Min(ca.y + halfA.y, cb.y + halfB.y)) * 0.5f);
			return true;
		}
	}
}
