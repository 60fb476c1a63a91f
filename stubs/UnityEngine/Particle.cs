// Stand-in for the Unity engine (UnityEngine.Particle): one legacy particle's state.
namespace UnityEngine
{
	public struct Particle
	{
		public Vector3 position { get; set; }
		public Vector3 velocity { get; set; }
		public float size { get; set; }
		public float rotation { get; set; }
		public float angularVelocity { get; set; }
		public float energy { get; set; }
		public float startEnergy { get; set; }
		public Color color { get; set; }
	}
}
