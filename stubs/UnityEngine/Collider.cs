// Stand-in for the Unity engine (UnityEngine.Collider): base of the Box/Sphere colliders that Physics.Raycast tests; no simulation.
namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled { get; set; } = true;

		// Ray (world origin, unit direction) against this collider; false when missed or when the origin is inside.
		internal virtual bool RaycastWorld(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal) { distance = 0; normal = Vector3.zero; return false; }

		// The transform's local-to-world matrix, built from the local position/rotation/scale of the chain of parents.
		internal static Matrix4x4 WorldMatrix(Transform t)
		{
			Matrix4x4 m = Matrix4x4.identity;
			for (; t != null; t = t.parent) m = Matrix4x4.TRS(t.localPosition, t.localRotation, t.localScale) * m;
			return m;
		}
	}
}
