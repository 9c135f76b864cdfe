// Stand-in for the Unity engine: colliders and rigid bodies hold their state; there is no physics
// engine, so 3D raycasts hit nothing; 2D raycasts test the live, enabled box colliders.
namespace UnityEngine
{
	public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }
	public enum ForceMode2D { Force, Impulse }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		/// <summary>
		/// bounds is a box at the transform's position sized by its world scale, whatever the
		/// collider's size, center or radius; Unity's bounds follow the collider's real shape.
		/// </summary>
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
		public Rigidbody attachedRigidbody { get { return GetComponent<Rigidbody>(); } }
	}
	public class BoxCollider : Collider { public Vector3 size { get; set; } = Vector3.one; public Vector3 center { get; set; } }
	public class SphereCollider : Collider { public float radius { get; set; } = 0.5f; }
	public class MeshCollider : Collider { }
	public class Collider2D : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
	}
	// Its size and offset are serialized, as Unity's are, so a copy of a prefab keeps them.
	public class BoxCollider2D : Collider2D { [field: SerializeField] public Vector2 size { get; set; } = Vector2.one; [field: SerializeField] public Vector2 offset { get; set; } }
	public class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }

	public class Rigidbody : Component
	{
		public Vector3 velocity { get; set; }
		public Vector3 angularVelocity { get; set; }
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		/// <summary>
		/// Every ForceMode adds f / mass to velocity at once, which matches only Unity's Impulse;
		/// in Unity, Force and Acceleration act over the physics step, and Acceleration and
		/// VelocityChange ignore mass.
		/// </summary>
		public void AddForce(Vector3 f, ForceMode m) { velocity += f / mass; }
		public void AddTorque(Vector3 t) { angularVelocity += t; }
		public void Sleep() { velocity = Vector3.zero; }
		public void WakeUp() { }
		public void MovePosition(Vector3 p) { transform.position = p; }
	}
	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1;
		public bool isKinematic { get; set; }
		public float mass { get; set; } = 1;
		public void AddForce(Vector2 f) { velocity += f / mass; }
		public void AddForce(Vector2 f, ForceMode2D m) { velocity += f / mass; }
		public void AddForceAtPosition(Vector2 f, Vector2 p) { velocity += f / mass; }
	}

	public struct ContactPoint { public Vector3 point { get; set; } public Vector3 normal { get; set; } }
	public class Collision
	{
		public GameObject gameObject { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return gameObject.transform; } }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
	}
	public class Collision2D
	{
		public GameObject gameObject { get; set; }
		public Collider2D collider { get; set; }
	}

	public struct RaycastHit
	{
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
		public Collider collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
	}
	public struct RaycastHit2D
	{
		public Vector2 point { get; set; }
		public Collider2D collider { get; set; }
		public Transform transform { get { return collider != null ? collider.transform : null; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}

	public static class Physics
	{
		public static Vector3 gravity { get; set; } = new Vector3(0, -9.81f, 0);
		public static bool Raycast(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int mask) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 dir, out RaycastHit hit, float distance) { hit = default(RaycastHit); return false; }
		public static bool Raycast(Vector3 origin, Vector3 dir, float distance) { return false; }
		public static bool Raycast(Vector3 origin, Vector3 dir) { return false; }
		public static RaycastHit[] RaycastAll(Ray ray) { return new RaycastHit[0]; }
		public static RaycastHit[] RaycastAll(Ray ray, float distance) { return new RaycastHit[0]; }
		public static Collider[] OverlapSphere(Vector3 p, float r) { return new Collider[0]; }
	}
	public static class Physics2D
	{
		public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 dir) { return Raycast(origin, dir, float.PositiveInfinity); }
		/// <summary>
		/// The mask is ignored here, so every box collider is tested; Unity skips colliders on
		/// layers outside the mask.
		/// </summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 dir, float distance, int mask) { return Raycast(origin, dir, distance); }
		/// <summary>The nearest box (world-aligned, sized by the object's scale) the ray meets within
		/// the distance; a ray that starts inside a box hits it at once, as Unity's default does.</summary>
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 dir, float distance)
		{
			RaycastHit2D best = default(RaycastHit2D);
			float bestT = distance;
			dir = dir.normalized;
			foreach (BoxCollider2D box in Object.FindObjectsOfType<BoxCollider2D>())
			{
				if (!box.enabled) continue;
				Vector3 scale = box.transform.lossyScale, c = box.transform.TransformPoint(box.offset);
				float tMin = 0, tMax = bestT;
				for (int axis = 0; axis < 2 && tMin <= tMax; axis++)
				{
					float o = axis == 0 ? origin.x : origin.y, d = axis == 0 ? dir.x : dir.y;
					float half = Mathf.Abs((axis == 0 ? box.size.x * scale.x : box.size.y * scale.y) / 2), mid = axis == 0 ? c.x : c.y;
					if (d == 0) { if (o < mid - half || o > mid + half) tMax = -1; continue; }
					float t1 = (mid - half - o) / d, t2 = (mid + half - o) / d;
					tMin = Mathf.Max(tMin, Mathf.Min(t1, t2));
					tMax = Mathf.Min(tMax, Mathf.Max(t1, t2));
				}
				if (tMin <= tMax) { bestT = tMin; best = new RaycastHit2D { collider = box, point = origin + dir * tMin }; }
			}
			return best;
		}
		/// <summary>
		/// RaycastAll and OverlapPoint find nothing here, even where Raycast would hit a box; in
		/// Unity they return the colliders that are there.
		/// </summary>
		public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 dir) { return new RaycastHit2D[0]; }
		public static Collider2D OverlapPoint(Vector2 p) { return null; }
	}
}
