// Stand-in for the Unity engine (UnityEngine.ParticleEmitter): legacy emitter; the emit flag and a plain particle array (set by code, prefab or host); no simulation.
using System;

namespace UnityEngine
{
	public class ParticleEmitter : Component
	{
		Particle[] _particles = new Particle[0];
		public bool enabled { get; set; } = true;
		public bool emit { get; set; } = true;
		public bool useWorldSpace { get; set; } = true;
		public float minSize { get; set; } = 0.1f;
		public float maxSize { get; set; } = 0.1f;
		public float minEnergy { get; set; } = 3f;
		public float maxEnergy { get; set; } = 3f;
		public float minEmission { get; set; } = 50f;
		public float maxEmission { get; set; } = 50f;

		// get returns a copy, set replaces the array (as the engine does)
		public Particle[] particles { get => (Particle[])_particles.Clone(); set => _particles = value == null ? new Particle[0] : (Particle[])value.Clone(); }
		public int particleCount => _particles.Length;

		public void Emit() => Emit((int)Math.Round(Random.Range(minEmission, maxEmission)));
		public void Emit(int count)
		{
			if (count <= 0) return;
			var a = new Particle[_particles.Length + count];
			Array.Copy(_particles, a, _particles.Length);
			Vector3 p = useWorldSpace && transform != null ? transform.position : Vector3.zero;
			for (int i = _particles.Length; i < a.Length; i++)
			{
				float e = Random.Range(minEnergy, maxEnergy);
				a[i] = new Particle { position = p, size = Random.Range(minSize, maxSize), energy = e, startEnergy = e, color = Color.white };
			}
			_particles = a;
		}
		public void ClearParticles() { _particles = new Particle[0]; }
	}
}
