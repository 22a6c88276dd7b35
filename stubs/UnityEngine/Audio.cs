// Stands in for the engine's audio (AudioSource, AudioClip): it keeps state and plays no sound.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; internal set; }
	}

	public class AudioSource : Behaviour
	{
		float m_Volume = 1f, m_Pitch = 1f, startTime, pausedAt = -1f;
		bool playing;
		bool m_PlayOnAwake = true;
		public AudioClip clip { get; set; }
		public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
		public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
		// Playing from Play until Stop, or until a clip that does not loop has run its length.
		public bool isPlaying
		{
			get
			{
				if (!playing || pausedAt >= 0f) { return false; }
				if (!loop && clip != null && clip.length > 0f && time >= clip.length) { playing = false; }
				return playing;
			}
		}
		public float time
		{
			get { return !playing ? 0f : (pausedAt >= 0f ? pausedAt : (Time.time - startTime) * Mathf.Abs(m_Pitch)); }
			set { startTime = Time.time - value / Mathf.Max(Mathf.Abs(m_Pitch), 1E-06f); }
		}
		public void Play() { playing = true; pausedAt = -1f; startTime = Time.time; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; pausedAt = -1f; }
		public void Pause() { if (playing && pausedAt < 0f) { pausedAt = time; } }
		public void UnPause() { if (pausedAt >= 0f) { float t = pausedAt; pausedAt = -1f; time = t; } }
	}
}
