/*
 * Plays the background music on the AudioSource of the same GameObject, which survives scene
 * loads. Start finds the source and calls Play, which starts muted at a random offset and then
 * runs FadeIn.
 */
using UnityEngine;

namespace melritec.unity
{
    /**
	 * 背景音樂控制
	 */
	public partial class BaseMusic : MonoBehaviour
	{
		[HideInInspector]
        public static BaseMusic BaseInstance;

		protected AudioSource m_CurMusic;

		/**
         * 背景音樂控制
		 * 初始化
		 */
		protected virtual void Awake()
		{
			BaseInstance = this;
		}
		private void Start()
        {
			DontDestroyOnLoad (this.gameObject);
			m_CurMusic = GetComponent<AudioSource> ();
			Play ();
		}
        /**
         * 停止
         */ 
		public void Stop ()
        {
			m_CurMusic.Stop ();
		}
        /**
         * 是否正在播放
         */ 
		public bool isPlay ()
        {
			return m_CurMusic.isPlaying;
		}
        /**
         * 開始播放
         */ 
		public void Play ( )
        {
			m_CurMusic.volume = 0f;
			// The int overload of Random.Range excludes its maximum, so playback starts at 0 to 29
			// seconds.
			m_CurMusic.time = Random.Range (0, 30);
			m_CurMusic.Play ();
			StartCoroutine (FadeIn ());
		}
		// Fade the music in; here at once (Music fades slowly)
		protected virtual System.Collections.IEnumerator FadeIn ()
		{
			m_CurMusic.volume = 1f;
			yield break;
		}
	}
}
