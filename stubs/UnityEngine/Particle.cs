// Stand-in for the Unity engine (UnityEngine.Particle): one legacy particle's state.
namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position { get; set; }
		public float size { get; set; }
	}
}
