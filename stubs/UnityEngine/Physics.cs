// Stand-in for the engine: simple physics for spheres against spheres and meshes, and the queries.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode
	{
		VelocityChange
	}

	public struct Ray
	{
		public Vector3 origin;
		public Vector3 direction;

		public Ray(Vector3 origin, Vector3 direction)
		{
			this.origin = origin;
			this.direction = direction.normalized;
		}
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;

		// The nearest point of the collider to p.
		internal abstract Vector3 ClosestPoint(Vector3 p);

		internal abstract float Raycast(Ray ray);
	}

	public class SphereCollider : Collider
	{
		/// <summary>
		/// The radius is used as given, not scaled by the transform's scale as in Unity.
		/// </summary>
		public float radius = 0.5f;

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 offset = p - transform.position;
			return offset.magnitude <= radius ? p : transform.position + offset.normalized * radius;
		}

		internal override float Raycast(Ray ray)
		{
			Vector3 offset = ray.origin - transform.position;
			float b = Vector3.Dot(offset, ray.direction);
			float disc = b * b - offset.sqrMagnitude + radius * radius;
			return disc < 0f ? float.PositiveInfinity : -b - Mathf.Sqrt(disc);
		}
	}

	// Its mesh is read through its transform, scale included; triangles count from both sides.
	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;

		private IEnumerable<(Vector3, Vector3, Vector3)> Triangles()
		{
			if(sharedMesh == null)
				yield break;
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3[] v = sharedMesh.vertex_array.Select(m.MultiplyPoint3x4).ToArray();
			int[] t = sharedMesh.triangle_array;
			for(int i = 0; i + 2 < t.Length; i += 3)
			{
				yield return (v[t[i]], v[t[i + 1]], v[t[i + 2]]);
			}
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 best = new Vector3(float.PositiveInfinity, 0f, 0f);
			foreach(var (a, b, c) in Triangles())
			{
				Vector3 q = ClosestOnTriangle(p, a, b, c);
				if((q - p).sqrMagnitude < (best - p).sqrMagnitude)
					best = q;
			}
			return best;
		}

		private static Vector3 ClosestOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
		{
			Vector3 n = Vector3.Cross(b - a, c - a);
			if(n.sqrMagnitude > 1e-12f)
			{
				Vector3 q = p - n * (Vector3.Dot(p - a, n) / n.sqrMagnitude);
				if(Vector3.Dot(Vector3.Cross(b - a, q - a), n) >= 0f && Vector3.Dot(Vector3.Cross(c - b, q - b), n) >= 0f && Vector3.Dot(Vector3.Cross(a - c, q - c), n) >= 0f)
					return q;
			}
			Vector3 ab = ClosestOnSegment(p, a, b);
			Vector3 bc = ClosestOnSegment(p, b, c);
			Vector3 ca = ClosestOnSegment(p, c, a);
			Vector3 best = (ab - p).sqrMagnitude < (bc - p).sqrMagnitude ? ab : bc;
			return (ca - p).sqrMagnitude < (best - p).sqrMagnitude ? ca : best;
		}

		private static Vector3 ClosestOnSegment(Vector3 p, Vector3 a, Vector3 b)
		{
			Vector3 d = b - a;
			float t = d.sqrMagnitude > 1e-12f ? Mathf.Clamp01(Vector3.Dot(p - a, d) / d.sqrMagnitude) : 0f;
			return a + d * t;
		}

		internal override float Raycast(Ray ray)
		{
			float nearest = float.PositiveInfinity;
			foreach(var (a, b, c) in Triangles())
			{
				Vector3 e1 = b - a;
				Vector3 e2 = c - a;
				Vector3 h = Vector3.Cross(ray.direction, e2);
				float det = Vector3.Dot(e1, h);
				if(Mathf.Abs(det) < 1e-9f)
					continue;
				Vector3 s = ray.origin - a;
				float u = Vector3.Dot(s, h) / det;
				Vector3 q = Vector3.Cross(s, e1);
				float v = Vector3.Dot(ray.direction, q) / det;
				float t = Vector3.Dot(e2, q) / det;
				if(u >= 0f && v >= 0f && u + v <= 1f && t >= 0f && t < nearest)
					nearest = t;
			}
			return nearest;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;

		public Vector3 position
		{
			get => transform.position;
			set => transform.position = value;
		}

		public void AddForce(Vector3 force, ForceMode mode)
		{
			// The mode is ignored; every force changes velocity directly, as VelocityChange does
			// in Unity.
			velocity += force;
		}

		public void MovePosition(Vector3 target)
		{
			// The body moves at once here; in Unity a MovePosition takes effect in the next
			// physics step.
			position = target;
		}

		public void MoveRotation(Quaternion target)
		{
			transform.rotation = target;
		}
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		private static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		// Bodies fall and move, are pushed out of what they overlap, then triggers hear of new overlaps.
		internal static void Step()
		{
			var colliders = Engine.Active<Collider>();
			var now_touching = new HashSet<(Collider, Collider)>();
			foreach(Rigidbody body in Engine.Active<Rigidbody>())
			{
				var own = body.GetComponent<SphereCollider>();
				if(!body.isKinematic)
				{
					body.velocity += gravity * Time.deltaTime;
					Vector3 p = body.position + body.velocity * Time.deltaTime;
					for(int pass = 0; pass < 3; pass++)
					{
						foreach(Collider other in colliders.Where(c => c != own && !c.isTrigger))
						{
							Vector3 offset = p - other.ClosestPoint(p);
							float distance = offset.magnitude;
							if(distance >= own.radius || distance < 1e-6f)
								continue;
							Vector3 normal = offset / distance;
							p += normal * (own.radius - distance);
							// Only the velocity into the surface is removed: there is no bounce,
							// friction or mass, unlike Unity's solver.
							float into = Vector3.Dot(body.velocity, normal);
							if(into < 0f)
								body.velocity -= normal * into;
						}
					}
					body.position = p;
				}
				foreach(Collider trigger in colliders.Where(c => c.isTrigger))
				{
					if((body.position - trigger.ClosestPoint(body.position)).magnitude >= own.radius)
						continue;
					now_touching.Add((trigger, own));
					// Only OnTriggerEnter is sent here, and only to the trigger's object; Unity
					// also sends OnTriggerStay and OnTriggerExit, and to the other body too.
					if(!touching.Contains((trigger, own)))
					{
						trigger.gameObject.components.ToList().ForEach(c => Engine.Send(c, "OnTriggerEnter", own));
					}
				}
			}
			touching = now_touching;
		}

		private static IEnumerable<Collider> OnLayers(int layer_mask)
		{
			return Engine.Active<Collider>().Where(c => (layer_mask & (1 << c.gameObject.layer)) != 0);
		}

		private static bool Touch(Vector3 p, float radius, int layer_mask, out RaycastHit hit)
		{
			hit = default;
			float nearest = radius;
			foreach(Collider c in OnLayers(layer_mask))
			{
				Vector3 q = c.ClosestPoint(p);
				if((q - p).magnitude < nearest)
				{
					nearest = (q - p).magnitude;
					hit = new RaycastHit { point = q, collider = c };
				}
			}
			return hit.collider != null;
		}

		// The nearest collider hit on those layers.
		public static bool Raycast(Ray ray, out RaycastHit hit, float max_distance, int layer_mask)
		{
			hit = default;
			hit.distance = max_distance;
			foreach(Collider c in OnLayers(layer_mask))
			{
				float t = c.Raycast(ray);
				if(t >= 0f && t <= hit.distance)
				{
					hit = new RaycastHit { point = ray.origin + ray.direction * t, distance = t, collider = c };
				}
			}
			return hit.collider != null;
		}

		// Marches the sphere along the ray in steps of its radius, then halves the last step.
		public static bool SphereCast(Ray ray, float radius, out RaycastHit hit, float max_distance, int layer_mask)
		{
			float last = 0f;
			for(float t = Mathf.Min(radius, max_distance); ; t = Mathf.Min(t + radius, max_distance))
			{
				if(Touch(ray.origin + ray.direction * t, radius, layer_mask, out hit))
				{
					for(int i = 0; i < 8; i++)
					{
						float middle = (last + t) * 0.5f;
						if(Touch(ray.origin + ray.direction * middle, radius, layer_mask, out _))
							t = middle;
						else
							last = middle;
					}
					Touch(ray.origin + ray.direction * t, radius, layer_mask, out hit);
					// The distance is the far end of eight halvings, so it can exceed the true
					// contact by up to radius/256; Unity's cast is exact.
					hit.distance = t;
					return true;
				}
				if(t >= max_distance)
					return false;
				last = t;
			}
		}
	}
}
