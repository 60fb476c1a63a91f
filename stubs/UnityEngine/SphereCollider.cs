// Stand-in for the Unity engine (UnityEngine.SphereCollider): a sphere (center, radius) in the object's space; radius scaled by the largest world scale.
using System;

namespace UnityEngine
{
	public sealed class SphereCollider : Collider
	{
		public Vector3 center { get; set; }
		public float radius { get; set; } = 0.5f;

		internal override bool RaycastWorld(Vector3 origin, Vector3 dir, float maxDistance, out float distance, out Vector3 normal)
		{
			distance = 0; normal = Vector3.zero;
			Matrix4x4 m = WorldMatrix(transform);
			Vector3 c = m.MultiplyPoint3x4(center);
			float s = Math.Max(((Vector3)m.GetColumn(0)).magnitude, Math.Max(((Vector3)m.GetColumn(1)).magnitude, ((Vector3)m.GetColumn(2)).magnitude));
			float r = Math.Abs(radius) * s;
			Vector3 oc = origin - c;
			float b = Vector3.Dot(oc, dir), cc = oc.sqrMagnitude - r * r;
			if (cc <= 0f) return false;   // origin inside
			float disc = b * b - cc;
			if (disc < 0f) return false;
			float t = -b - (float)Math.Sqrt(disc);
			if (t < 0f || t > maxDistance) return false;
			distance = t; normal = (origin + dir * t - c).normalized;
			return true;
		}
	}
}
