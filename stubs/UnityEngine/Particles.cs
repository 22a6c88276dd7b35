// Stands in for UnityEngine.ParticleSystem and its modules: it keeps settings and play state and emits nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemShapeType { Sphere = 0, SphereShell = 1, Hemisphere = 2, HemisphereShell = 3, Cone = 4, Box = 5, Mesh = 6, ConeShell = 7, ConeVolume = 8, ConeVolumeShell = 9, Circle = 10, CircleEdge = 11, SingleSidedEdge = 12 }

	public class ParticleSystemRenderer : Renderer
	{
		float m_LengthScale = 2f;
		public float lengthScale { get { return m_LengthScale; } set { m_LengthScale = value; } }
	}

	public class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public float constantMax;
			public MinMaxCurve(float constant) { constantMax = constant; }
			public float constant { get { return constantMax; } set { constantMax = value; } }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		// The modules are views on their system, as the engine's are: setting a member writes to the system.
		public struct ShapeModule
		{
			internal ParticleSystem s;
			public ParticleSystemShapeType shapeType { get { return s.shapeType; } set { s.shapeType = value; } }
			public float radius { get { return s.shapeRadius; } set { s.shapeRadius = value; } }
		}

		public struct EmissionModule
		{
			internal ParticleSystem s;
			public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
			public MinMaxCurve rate { get { return s.rate; } set { s.rate = value; } }
		}

		public struct Particle
		{
			public float lifetime { get; set; }
			public float startSize { get; set; }
		}

		bool emissionEnabled = true;
		ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
		float shapeRadius = 1f, m_Duration = 5f;
		MinMaxCurve rate = new MinMaxCurve(10f);
		List<Particle> particles = new List<Particle>();
		float startedAt, pausedAt = -1f;
		bool playing;

		public ShapeModule shape { get { return new ShapeModule { s = this }; } }
		public EmissionModule emission { get { return new EmissionModule { s = this }; } }

		public float duration { get { return m_Duration; } }
		public bool loop { get; set; }
		public float startDelay { get; set; }
		public float startLifetime { get; set; }
		public float startSpeed { get; set; }
		public float startSize { get; set; }
		public Color startColor { get; set; }
		public Vector3 startRotation3D { get; set; }
		public int maxParticles { get; set; }

		public ParticleSystem()
		{
			loop = true; startLifetime = 5f; startSpeed = 5f; startSize = 1f; startColor = Color.white; maxParticles = 1000;
		}

		float Elapsed { get { return pausedAt >= 0f ? pausedAt : Time.time - startedAt; } }
		// Playing from Play until Stop, or until a system that does not loop has run its duration and its particles' life.
		public bool isPlaying { get { return playing && pausedAt < 0f && (loop || Elapsed < m_Duration + startDelay + startLifetime); } }
		public float time
		{
			get { return !playing ? 0f : (loop ? Elapsed % m_Duration : Mathf.Min(Elapsed, m_Duration)); }
			set { startedAt = Time.time - value; }
		}

		IEnumerable<ParticleSystem> Tree(bool withChildren) { return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this }; }
		public void Play() { Play(true); }
		public void Play(bool withChildren)
		{
			foreach (ParticleSystem p in Tree(withChildren))
			{
				if (p.pausedAt >= 0f) { float t = p.pausedAt; p.pausedAt = -1f; p.time = t; }
				else if (!p.isPlaying) { p.playing = true; p.startedAt = Time.time; }
			}
		}
		public void Stop() { Stop(true); }
		public void Stop(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) { p.playing = false; p.pausedAt = -1f; } }
		public void Pause() { Pause(true); }
		public void Pause(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) { if (p.playing && p.pausedAt < 0f) { p.pausedAt = p.Elapsed; } } }
		public void Clear() { Clear(true); }
		public void Clear(bool withChildren) { foreach (ParticleSystem p in Tree(withChildren)) { p.particles.Clear(); } }
		public bool IsAlive() { return IsAlive(true); }
		public bool IsAlive(bool withChildren)
		{
			// Nothing here adds particles, so the count is nonzero only after SetParticles, and
			// IsAlive otherwise just follows isPlaying. Unity's IsAlive also counts the particles
			// its systems have emitted.
			foreach (ParticleSystem p in Tree(withChildren)) { if (p.isPlaying || p.particles.Count > 0) { return true; } }
			return false;
		}
		public int GetParticles(Particle[] particles)
		{
			int n = Math.Min(particles.Length, this.particles.Count);
			this.particles.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			this.particles = new List<Particle>(particles);
			if (size < this.particles.Count) { this.particles.RemoveRange(size, this.particles.Count - size); }
		}
	}
}
