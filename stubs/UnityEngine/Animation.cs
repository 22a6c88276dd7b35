// Stands in for the engine's animation types (Animator, clips, controllers, curves): they keep state and move nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_Time;
		public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash; }
		public float normalizedTime { get { return m_Time; } }
	}

	public class Animator : Behaviour
	{
		Dictionary<int, object> parameters = new Dictionary<int, object>();
		HashSet<int> played = new HashSet<int>();
		int stateHash;
		float startTime, startNormalized;
		float m_Speed = 1f;
		bool stopped;

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public bool isInitialized { get { return gameObject.activeInHierarchy && enabled; } }
		public float speed { get { return m_Speed; } set { Advance(); m_Speed = value; } }

		// Carries the elapsed time into the start mark so a speed change keeps the state's progress.
		void Advance()
		{
			startNormalized = ElapsedNormalized();
			startTime = Time.time;
		}
		AnimationClip Clip(int hash)
		{
			if (runtimeAnimatorController == null) { return null; }
			foreach (AnimationClip c in runtimeAnimatorController.animationClips) { if (c != null && StringToHash(c.name) == hash) { return c; } }
			return null;
		}
		float ElapsedNormalized()
		{
			if (stopped) { return startNormalized; }
			AnimationClip c = Clip(stateHash);
			float len = c != null && c.length > 0f ? c.length : 1f;
			return startNormalized + (Time.time - startTime) * m_Speed / len;
		}

		public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }
		public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }
		public void Play(string stateName, int layer, float normalizedTime) { Play(StringToHash(stateName), layer, normalizedTime); playingName = stateName; }
		/// <summary>For the player's screen: the state that code played by name, null if none or played by hash.</summary>
		public string playingName { get; private set; }
		public void Play(int stateNameHash, int layer = -1, float normalizedTime = float.NegativeInfinity)
		{
			bool same = stateNameHash == stateHash && !stopped;
			float from = same && float.IsNegativeInfinity(normalizedTime) ? ElapsedNormalized() : (float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime);
			stateHash = stateNameHash;
			playingName = null;
			lastSeconds = -1f;
			played.Add(stateNameHash);
			startNormalized = from;
			startTime = Time.time;
			stopped = false;
		}
		public void Stop() { Advance(); stopped = true; }

		// Each frame: an enabled animator with no state yet plays its first clip, and the events of the playing
		// clip whose time has come are sent to its object.
		float lastSeconds;
		internal void Step()
		{
			if (!enabled || runtimeAnimatorController == null || runtimeAnimatorController.animationClips.Length == 0) { return; }
			if (stateHash == 0) { Play(StringToHash(runtimeAnimatorController.animationClips[0].name)); lastSeconds = -1f; }
			AnimationClip c = Clip(stateHash);
			if (c == null || stopped) { return; }
			float now = ElapsedNormalized() * (c.length > 0f ? c.length : 1f);
			// Events fire only on the first pass through the clip, because lastSeconds only grows
			// while the state plays; the engine fires a looping clip's events again on each loop.
			foreach (AnimationEvent e in c.events)
			{
				if (e.time > lastSeconds && e.time <= now) { gameObject.SendMessage(e.functionName, e.stringParameter, SendMessageOptions.DontRequireReceiver); }
			}
			lastSeconds = now;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			AnimatorStateInfo info = new AnimatorStateInfo();
			info.m_Hash = stateHash;
			info.m_Time = ElapsedNormalized();
			return info;
		}
		/// <summary>
		/// Any hash that was once passed to Play counts as a state here, and the layer is ignored;
		/// the engine checks only the controller's states on that layer.
		/// </summary>
		public bool HasState(int layerIndex, int stateID) { return played.Contains(stateID) || Clip(stateID) != null; }

		/// <summary>
		/// Parameters are only stored: nothing reads them, so no state transition follows, unlike
		/// the engine's state machine.
		/// </summary>
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetTrigger(string name) { parameters[StringToHash(name)] = true; }

		// CRC-32 of the name, as the engine hashes state and parameter names.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) { crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1; }
			}
			return (int)~crc;
		}
	}

	public class RuntimeAnimatorController : Object
	{
		AnimationClip[] m_Clips = new AnimationClip[0];
		public AnimationClip[] animationClips { get { return m_Clips; } set { m_Clips = value ?? new AnimationClip[0]; } }
	}

	public class AnimationClip : Object
	{
		List<AnimationEvent> m_Events = new List<AnimationEvent>();
		public float length { get; set; }
		public AnimationEvent[] events { get { return m_Events.ToArray(); } set { m_Events = new List<AnimationEvent>(value ?? new AnimationEvent[0]); } }
		public void AddEvent(AnimationEvent evt) { m_Events.Add(evt); }
	}

	public class AnimationEvent
	{
		public string functionName { get; set; }
		public string stringParameter { get; set; }
		public float time { get; set; }
		public AnimationEvent() { functionName = ""; stringParameter = ""; }
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;
		public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = 0f; outTangent = 0f; }
		public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
	}

	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_Keys = new List<Keyframe>();
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }
		public AnimationCurve() { }
		public Keyframe[] keys
		{
			get { return m_Keys.ToArray(); }
			set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
		}
		// Linear between the keys on both sides; the end keys hold beyond the ends.
		public float Evaluate(float time)
		{
			if (m_Keys.Count == 0) { return 0f; }
			if (time <= m_Keys[0].time) { return m_Keys[0].value; }
			for (int i = 1; i < m_Keys.Count; i++)
			{
				Keyframe a = m_Keys[i - 1], b = m_Keys[i];
				// inTangent and outTangent are never read here, while Unity interpolates between
				// keys along a Hermite curve that uses them.
				if (time <= b.time) { return b.time > a.time ? Mathf.LerpUnclamped(a.value, b.value, (time - a.time) / (b.time - a.time)) : b.value; }
			}
			return m_Keys[m_Keys.Count - 1].value;
		}
	}
}
