// Stand-in for the Unity engine (UnityEngine.RaycastHit): what Physics.Raycast hit.
namespace UnityEngine
{
	public struct RaycastHit
	{
		internal Collider _collider;
		public Collider collider => _collider;
		public Transform transform => _collider != null ? _collider.transform : null;
		public Vector3 point { get; set; }
		public Vector3 normal { get; set; }
		public float distance { get; set; }
	}
}
