// Stand-in for the Unity engine (UnityEngine.ParticleEmitter): legacy emitter; the emit flag and a plain particle array (set by code or prefab); no simulation, nothing is drawn.
namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		Particle[] _particles = new Particle[0];
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public bool useWorldSpace { get; set; } = true;

		// get returns a copy, set replaces the array (as the engine does)
		public Particle[] particles { get => (Particle[])_particles.Clone(); set => _particles = value == null ? new Particle[0] : (Particle[])value.Clone(); }
		public int particleCount => _particles.Length;
	}
}
