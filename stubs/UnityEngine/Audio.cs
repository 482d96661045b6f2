// Stand-in for the Unity engine: AudioSource and AudioClip, which keep playback state in game time (no sound).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		// Unity reads it from the asset; the start sets it.
		public float length;

		/// <summary>
		/// Unity clips have no public constructor; they come from AudioClip.Create.
		/// </summary>
		public AudioClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1;
		public bool loop;
		public float time;
		bool m_Playing;

		// True from Play until the clip's end (never ends when looping) or Stop.
		public bool isPlaying { get { return m_Playing && clip != null; } }

		public void Play()
		{
			if (clip != null && time >= clip.length)
				time = 0;
			m_Playing = true;
		}

		public void Stop()
		{
			m_Playing = false;
			time = 0;
		}

		void Update()
		{
			if (!isPlaying)
				return;
			time += Time.deltaTime;
			if (time < clip.length)
				return;
			if (loop && clip.length > 0)
				time %= clip.length;
			else
				Stop();
		}
	}
}
