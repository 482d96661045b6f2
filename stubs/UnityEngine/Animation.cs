// Stand-in for the Unity engine: the legacy Animation component, its states and clips, played in game time.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum WrapMode
	{
		Default = 0,
		Once = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	public enum PlayMode
	{
		StopSameLayer = 0,
		StopAll = 4
	}

	public class AnimationClip : Object
	{
		// Unity reads these from the asset; the start sets them.
		public float length;
		public WrapMode wrapMode;

		public AnimationClip()
		{
		}

		public AnimationClip(string name, float length, WrapMode wrapMode = WrapMode.Default)
		{
			this.name = name;
			this.length = length;
			this.wrapMode = wrapMode;
		}
	}

	public class AnimationState
	{
		public AnimationClip clip;
		public string name;
		public float time;
		public float speed = 1;
		public bool enabled;
		public float weight;
		public WrapMode wrapMode;

		public float length { get { return clip.length; } }
	}

	// Plays one clip at a time (a cross-fade switches at once); a clip runs for length/speed seconds of game time.
	public class Animation : Behaviour, IEnumerable
	{
		public bool playAutomatically = true;
		List<AnimationState> m_States = new List<AnimationState>();
		List<string> m_Queue = new List<string>();
		AnimationClip m_Clip;
		WrapMode m_WrapMode;

		// The default clip, played by Play() and automatically at start.
		public AnimationClip clip
		{
			get { return m_Clip; }
			set
			{
				m_Clip = value;
				if (value != null && this[value.name] == null)
					AddClip(value, value.name);
			}
		}

		// Sets the wrap mode of every state.
		public WrapMode wrapMode
		{
			get { return m_WrapMode; }
			set
			{
				m_WrapMode = value;
				foreach (AnimationState s in m_States)
					s.wrapMode = value;
			}
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			AnimationState s = this[newName];
			if (s == null)
			{
				s = new AnimationState();
				s.name = newName;
				m_States.Add(s);
			}
			s.clip = clip;
			s.wrapMode = clip.wrapMode != WrapMode.Default ? clip.wrapMode : m_WrapMode;
		}

		public AnimationState this[string name]
		{
			get { return m_States.Find(s => s.name == name); }
		}

		public IEnumerator GetEnumerator()
		{
			return m_States.ToArray().GetEnumerator();
		}

		public bool Play()
		{
			return m_Clip != null && Play(m_Clip.name);
		}

		// Stops the others; a state that is already playing goes on from its time.
		public bool Play(string animation)
		{
			AnimationState state = this[animation];
			if (state == null)
				return false;
			m_Queue.Clear();
			foreach (AnimationState s in m_States)
				if (s != state)
					StopState(s);
			state.enabled = true;
			state.weight = 1;
			return true;
		}

		public void CrossFade(string animation, float fadeLength = 0.3f, PlayMode mode = PlayMode.StopSameLayer)
		{
			Play(animation);
		}

		// Plays the clip once the ones playing now have ended.
		public AnimationState CrossFadeQueued(string animation, float fadeLength = 0.3f)
		{
			if (m_States.Exists(s => s.enabled))
				m_Queue.Add(animation);
			else
				Play(animation);
			return this[animation];
		}

		public void Stop()
		{
			m_Queue.Clear();
			foreach (AnimationState s in m_States)
				StopState(s);
		}

		public bool IsPlaying(string name)
		{
			AnimationState s = this[name];
			return s != null && s.enabled;
		}

		static void StopState(AnimationState s)
		{
			s.enabled = false;
			s.weight = 0;
			s.time = 0;
		}

		void Start()
		{
			if (playAutomatically)
				Play();
		}

		void Update()
		{
			float dt = Time.deltaTime;
			foreach (AnimationState s in m_States)
			{
				if (!s.enabled)
					continue;
				s.time += dt * s.speed;
				bool ended = s.speed >= 0 ? s.time >= s.length : s.time <= 0;
				if (!ended || s.wrapMode == WrapMode.Loop || s.wrapMode == WrapMode.PingPong)
					continue;
				if (s.wrapMode == WrapMode.ClampForever)
					s.time = Mathf.Clamp(s.time, 0, s.length);
				else
					StopState(s);
			}
			if (m_Queue.Count > 0 && !m_States.Exists(s => s.enabled))
			{
				string next = m_Queue[0];
				m_Queue.RemoveAt(0);
				List<string> rest = new List<string>(m_Queue);
				Play(next);
				m_Queue.AddRange(rest);
			}
		}
	}
}
