// Stands in for the engine's audio (AudioSource, AudioClip, AudioListener): it keeps state and plays no sound.
namespace UnityEngine
{
	public class AudioClip : Object
	{
		int m_Frequency = 44100, m_Channels = 1;
		public int samples { get; set; }
		public int frequency { get { return m_Frequency; } set { m_Frequency = value; } }
		public int channels { get { return m_Channels; } set { m_Channels = value; } }
		public float length { get { return m_Frequency > 0 ? (float)samples / m_Frequency : 0f; } }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip();
			c.name = name; c.samples = lengthSamples; c.channels = channels; c.frequency = frequency;
			return c;
		}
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
		public float spatialBlend { get; set; }
		public int priority { get; set; }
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
		public void Play(ulong delay) { Play(); }
		public void PlayDelayed(float delay) { Play(); startTime += delay; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { playing = false; pausedAt = -1f; }
		public void Pause() { if (playing && pausedAt < 0f) { pausedAt = time; } }
		public void UnPause() { if (pausedAt >= 0f) { float t = pausedAt; pausedAt = -1f; time = t; } }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
	}

	public class AudioListener : Behaviour
	{
		static float s_Volume = 1f;
		public static float volume { get { return s_Volume; } set { s_Volume = value; } }
		public static bool pause { get; set; }
	}
}
