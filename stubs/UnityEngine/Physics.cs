// Stand-in for the Unity engine (UnityEngine.Physics): ray casts against the enabled Box/Sphere colliders of active live objects, nearest first; no simulation.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public const int IgnoreRaycastLayer = 4;
		public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

		public static bool Raycast(Vector3 origin, Vector3 direction) => Raycast(origin, direction, out _, Mathf.Infinity, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance) => Raycast(origin, direction, out _, distance, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, float distance, int layerMask) => Raycast(origin, direction, out _, distance, layerMask);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) => Raycast(origin, direction, out hitInfo, Mathf.Infinity, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance) => Raycast(origin, direction, out hitInfo, distance, DefaultRaycastLayers);
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			var all = Cast(origin, direction, distance, layerMask);
			hitInfo = all.Count > 0 ? all[0] : default;
			return all.Count > 0;
		}

		static List<RaycastHit> Cast(Vector3 origin, Vector3 direction, float distance, int layerMask)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized;
			if (dir.sqrMagnitude == 0f || distance < 0f) return hits;
			foreach (var go in Player.LiveObjects)
			{
				if (go == null || !go.active || ((1 << go.layer) & layerMask) == 0) continue;
				foreach (var c in go.GetComponents(typeof(Collider)))
				{
					var col = c as Collider;
					if (col == null || !col.enabled || Player.DestroyPending(col)) continue;   // a destroyed collider leaves physics at once
					if (col.RaycastWorld(origin, dir, distance, out float d, out Vector3 n))
						hits.Add(new RaycastHit { _collider = col, distance = d, point = origin + dir * d, normal = n });
				}
			}
			hits.Sort((a, b) => a.distance.CompareTo(b.distance));
			return hits;
		}
	}
}
