// Stand-in for the Unity engine: 2D physics without simulation; bodies keep their values, queries test colliders' bounds.
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity;
		public float mass = 1f;
		public bool isKinematic;

		float m_Rotation;

		// The body's angle is not wrapped to 0..360: it turns on from where it was, as the transform's z says.
		public float rotation
		{
			get { return m_Rotation + Mathf.DeltaAngle(m_Rotation, transform.eulerAngles.z); }
			set { m_Rotation = value; Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
		}

		public void MoveRotation(float angle) { rotation = angle; }

		internal Vector2 m_Force;
		internal float m_Torque;

		// Kept until the next physics step changes the velocity by it.
		public void AddForce(Vector2 force) { m_Force += force; }

		// Each physics step a body that is not kinematic moves by its velocity and turns by its angular velocity
		// (the moment of inertia taken as its mass); there is no gravity and no contact. An enabled area effector
		// pushes the bodies inside its collider along its right axis.
		internal static void ApplyForces()
		{
			Rigidbody2D[] bodies = Object.FindObjectsOfType<Rigidbody2D>();
			foreach (AreaEffector2D e in Object.FindObjectsOfType<AreaEffector2D>())
			{
				Collider2D area = e.GetComponent<Collider2D>();
				if (!e.isActiveAndEnabled || area == null) continue;
				foreach (Rigidbody2D body in bodies)
					if (area.OverlapPoint(body.transform.position)) body.m_Force += (Vector2)e.transform.right * e.forceMagnitude;
			}
			foreach (Rigidbody2D body in bodies)
			{
				if (!body.isKinematic && body.mass > 0f)
				{
					body.velocity += body.m_Force / body.mass * Time.fixedDeltaTime;
					body.angularVelocity += body.m_Torque / body.mass * Mathf.Rad2Deg * Time.fixedDeltaTime;
				}
				body.m_Force = Vector2.zero;
				body.m_Torque = 0f;
				if (body.isKinematic) continue;
				body.transform.position += (Vector3)(body.velocity * Time.fixedDeltaTime);
				if (body.angularVelocity != 0f) body.rotation += body.angularVelocity * Time.fixedDeltaTime;
			}
		}
	}

	public sealed class PhysicsMaterial2D : Object
	{
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;

		internal virtual Bounds LocalBounds() { return new Bounds((Vector3)offset, Vector3.zero); }

		public Bounds bounds
		{
			get
			{
				Bounds b = Geometry.ToWorld(transform, LocalBounds());
				b.center = new Vector3(b.center.x, b.center.y, transform.position.z);
				b.extents = new Vector3(b.extents.x, b.extents.y, 0f);
				return b;
			}
		}

		public virtual bool OverlapPoint(Vector2 point)
		{
			Bounds b = bounds;
			return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
		}
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;

		internal override Bounds LocalBounds() { return new Bounds((Vector3)offset, (Vector3)size); }

		public override bool OverlapPoint(Vector2 point)
		{
			Vector2 p = (Vector2)transform.InverseTransformPoint(point) - offset;
			return Mathf.Abs(p.x) <= size.x * 0.5f && Mathf.Abs(p.y) <= size.y * 0.5f;
		}
	}

	public sealed class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];

		internal override Bounds LocalBounds()
		{
			if (points.Length == 0) return base.LocalBounds();
			Bounds b = new Bounds((Vector3)(points[0] + offset), Vector3.zero);
			foreach (Vector2 p in points) b.Encapsulate((Vector3)(p + offset));
			return b;
		}

		public override bool OverlapPoint(Vector2 point)
		{
			Vector2 p = (Vector2)transform.InverseTransformPoint(point) - offset;
			bool inside = false;
			for (int i = 0, j = points.Length - 1; i < points.Length; j = i++)
			{
				Vector2 a = points[i], b = points[j];
				if ((a.y > p.y) != (b.y > p.y) && p.x < (b.x - a.x) * (p.y - a.y) / (b.y - a.y) + a.x) inside = !inside;
			}
			return inside;
		}
	}

	public class Joint2D : Behaviour
	{
	}

	public class Effector2D : Behaviour
	{
	}

	public sealed class AreaEffector2D : Effector2D
	{
		public float forceMagnitude;
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
		public Vector2 normal;
	}

	public class Collision2D
	{
		public Collider2D collider;
		public ContactPoint2D[] contacts = new ContactPoint2D[0];
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
	}

	public struct RaycastHit2D
	{
		public Vector2 point;
		public Vector2 normal;
		public float distance;
		public Collider2D collider;

		public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
	}

	public static class Physics2D
	{
		// The nearest enabled collider on the layers whose bounds the ray meets; one that holds the origin is hit at distance 0.
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
		{
			RaycastHit2D best = new RaycastHit2D();
			Vector2 d = direction.normalized;
			float bestT = float.PositiveInfinity;
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Bounds b = c.bounds;
				float tMin = 0f, tMax = distance;
				Vector2 n = -d;
				bool miss = false;
				for (int axis = 0; axis < 2 && !miss; axis++)
				{
					float o = origin[axis], dir = d[axis], lo = b.min[axis], hi = b.max[axis];
					if (Mathf.Abs(dir) < 1e-8f) { miss = o < lo || o > hi; continue; }
					float t1 = (lo - o) / dir, t2 = (hi - o) / dir;
					Vector2 n1 = Vector2.zero;
					n1[axis] = -Mathf.Sign(dir);
					if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
					if (t1 > tMin) { tMin = t1; n = n1; }
					if (t2 < tMax) tMax = t2;
					miss = tMin > tMax;
				}
				if (miss || tMin >= bestT) continue;
				bestT = tMin;
				best = new RaycastHit2D { collider = c, distance = tMin, point = origin + d * tMin, normal = n };
			}
			return best;
		}
	}
}
