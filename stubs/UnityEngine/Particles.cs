// Stands in for UnityEngine.ParticleSystem and its modules: it keeps settings and play state and emits nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ParticleSystemShapeType { Sphere = 0, SphereShell = 1, Hemisphere = 2, HemisphereShell = 3, Cone = 4, Box = 5, Mesh = 6, ConeShell = 7, ConeVolume = 8, ConeVolumeShell = 9, Circle = 10, CircleEdge = 11, SingleSidedEdge = 12 }
	public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
	public enum ParticleSystemSimulationSpace { Local = 0, World = 1 }
	public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4 }

	public class ParticleSystemRenderer : Renderer
	{
		float m_LengthScale = 2f;
		public float lengthScale { get { return m_LengthScale; } set { m_LengthScale = value; } }
		public float velocityScale { get; set; }
		public ParticleSystemRenderMode renderMode { get; set; }
		public Mesh mesh { get; set; }
	}

	public class ParticleSystem : Component
	{
		[Serializable]
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin;
			public float constantMax;
			public float curveMultiplier;
			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constant; constantMax = constant; curveMultiplier = 1f; }
			public MinMaxCurve(float min, float max) { mode = ParticleSystemCurveMode.TwoConstants; constantMin = min; constantMax = max; curveMultiplier = 1f; }
			public float constant { get { return constantMax; } set { constantMax = value; } }
			public float Evaluate(float time) { return constantMax; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}

		// The modules are views on their system, as the engine's are: setting a member writes to the system.
		public struct ShapeModule
		{
			internal ParticleSystem s;
			public bool enabled { get { return s.shapeEnabled; } set { s.shapeEnabled = value; } }
			public ParticleSystemShapeType shapeType { get { return s.shapeType; } set { s.shapeType = value; } }
			public float radius { get { return s.shapeRadius; } set { s.shapeRadius = value; } }
			public float angle { get { return s.shapeAngle; } set { s.shapeAngle = value; } }
		}

		public struct EmissionModule
		{
			internal ParticleSystem s;
			public bool enabled { get { return s.emissionEnabled; } set { s.emissionEnabled = value; } }
			public MinMaxCurve rate { get { return s.m_Rate; } set { s.m_Rate = value; } }
			public MinMaxCurve rateOverTime { get { return s.m_Rate; } set { s.m_Rate = value; } }
		}

		public struct MainModule
		{
			internal ParticleSystem s;
			public float duration { get { return s.m_Duration; } set { s.m_Duration = value; } }
			public bool loop { get { return s.loop; } set { s.loop = value; } }
			public MinMaxCurve startDelay { get { return s.startDelay; } set { s.startDelay = value.constantMax; } }
			public MinMaxCurve startLifetime { get { return s.startLifetime; } set { s.startLifetime = value.constantMax; } }
			public MinMaxCurve startSpeed { get { return s.startSpeed; } set { s.startSpeed = value.constantMax; } }
			public MinMaxCurve startSize { get { return s.startSize; } set { s.startSize = value.constantMax; } }
			public Color startColor { get { return s.startColor; } set { s.startColor = value; } }
			public int maxParticles { get { return s.maxParticles; } set { s.maxParticles = value; } }
			public ParticleSystemSimulationSpace simulationSpace { get { return s.simulationSpace; } set { s.simulationSpace = value; } }
			public float simulationSpeed { get { return s.playbackSpeed; } set { s.playbackSpeed = value; } }
		}

		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get { return remainingLifetime; } set { remainingLifetime = value; } }
			public float remainingLifetime { get; set; }
			public float startLifetime { get; set; }
			public float startSize { get; set; }
			public Color32 startColor { get; set; }
			public float rotation { get; set; }
			public Vector3 rotation3D { get; set; }
			public uint randomSeed { get; set; }
		}

		bool shapeEnabled = true, emissionEnabled = true;
		ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
		float shapeRadius = 1f, shapeAngle = 25f, m_Duration = 5f, m_PlaybackSpeed = 1f;
		MinMaxCurve m_Rate = new MinMaxCurve(10f);
		List<Particle> particles = new List<Particle>();
		float startedAt, pausedAt = -1f;
		bool playing;

		public ShapeModule shape { get { return new ShapeModule { s = this }; } }
		public EmissionModule emission { get { return new EmissionModule { s = this }; } }
		public MainModule main { get { return new MainModule { s = this }; } }

		public float duration { get { return m_Duration; } }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; }
		public float startDelay { get; set; }
		public float startLifetime { get; set; }
		public float startSpeed { get; set; }
		public float startSize { get; set; }
		public Color startColor { get; set; }
		public float startRotation { get; set; }
		public Vector3 startRotation3D { get; set; }
		public float gravityModifier { get; set; }
		public int maxParticles { get; set; }
		public ParticleSystemSimulationSpace simulationSpace { get; set; }
		public float playbackSpeed { get { return m_PlaybackSpeed; } set { m_PlaybackSpeed = value; } }
		public bool enableEmission { get { return emissionEnabled; } set { emissionEnabled = value; } }
		public float emissionRate { get { return m_Rate.constantMax; } set { m_Rate = new MinMaxCurve(value); } }

		public ParticleSystem()
		{
			loop = true; playOnAwake = true; startLifetime = 5f; startSpeed = 5f; startSize = 1f;
			startColor = Color.white; maxParticles = 1000;
		}

		public bool isPlaying { get { return playing && pausedAt < 0f && (loop || Elapsed < m_Duration + startDelay + startLifetime); } }
		public bool isPaused { get { return pausedAt >= 0f; } }
		public bool isStopped { get { return !playing; } }
		public int particleCount { get { return particles.Count; } }
		public float time
		{
			get
			{
				if (!playing) { return 0f; }
				float t = Elapsed;
				return loop && m_Duration > 0f ? t % m_Duration : Mathf.Min(t, m_Duration);
			}
			set { startedAt = Time.time - value / Mathf.Max(m_PlaybackSpeed, 1E-06f); }
		}

		float Elapsed { get { return pausedAt >= 0f ? pausedAt : (Time.time - startedAt) * m_PlaybackSpeed; } }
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
			foreach (ParticleSystem p in Tree(withChildren)) { if (p.isPlaying || p.particles.Count > 0) { return true; } }
			return false;
		}
		public void Simulate(float t) { Simulate(t, true, true); }
		public void Simulate(float t, bool withChildren, bool restart)
		{
			foreach (ParticleSystem p in Tree(withChildren)) { p.playing = true; p.pausedAt = t; }
		}
		public void Emit(int count)
		{
			for (int i = 0; i < count && particles.Count < maxParticles; i++)
			{
				Particle q = new Particle();
				q.position = transform.position; q.startSize = startSize; q.startColor = startColor;
				q.startLifetime = startLifetime; q.remainingLifetime = startLifetime;
				particles.Add(q);
			}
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
