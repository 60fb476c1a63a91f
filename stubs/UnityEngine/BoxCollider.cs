// Stand-in for the Unity engine (UnityEngine.BoxCollider): a box (center, size) in the object's space, oriented and scaled by its transform.
using System;

namespace UnityEngine
{
	public sealed class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;

		internal override bool RaycastWorld(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.zero;
			Matrix4x4 inv = WorldMatrix(transform).inverse;
			if (inv == Matrix4x4.zero) return false;
			Vector3 o = inv.MultiplyPoint3x4(origin), d = inv.MultiplyVector(dir);
			Vector3 half = new Vector3(Math.Abs(size.x), Math.Abs(size.y), Math.Abs(size.z)) * 0.5f;
			Vector3 min = center - half, max = center + half;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity; int axis = -1;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-12f) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
				float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
				if (t1 > t2) { var s = t1; t1 = t2; t2 = s; }
				if (t1 > tmin) { tmin = t1; axis = i; }
				if (t2 < tmax) tmax = t2;
				if (tmin > tmax) return false;
			}
			if (axis < 0 || tmin <= 0f || tmin > maxDistance) return false;   // origin inside, behind, or too far
			Vector3 n = Vector3.zero; n[axis] = d[axis] > 0 ? -1f : 1f;
			normal = new Vector3(inv.m00 * n.x + inv.m10 * n.y + inv.m20 * n.z, inv.m01 * n.x + inv.m11 * n.y + inv.m21 * n.z, inv.m02 * n.x + inv.m12 * n.y + inv.m22 * n.z).normalized;
			distance = tmin;
			return true;
		}
	}
}
