/*
 * Holds the game's sound clips, set in the inspector, and plays them through the AudioSource
 * components on its own GameObject. Start publishes the static Instance, collects those sources
 * and, when music clips exist, starts a music chain. In the chain, SoundPlay picks a track and a
 * coroutine waits for the clip's length before calling SoundPlay again. Each effect method takes a
 * clip list and an index, or a single clip, and plays it on a fixed source index at
 * GameSettings.effectVolume, read at each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using melritec.unity.NGUI.UI;
using melritec.unity.NGUI.UI.Components;
using melritec.unity.NGUI.Internal;
using melritec.unity.NGUI.Tweening;
using melritec.unity.NGUI.Common;

namespace melritec.unity.cosmo
{
    /// <summary>
    /// класс синглтон для хранения и типов звуков
    /// </summary>
    public class Effects : MonoBehaviour
    {
        /// <summary>
        /// Stays unset until this component's Start runs, so code that reaches it before then sees
        /// no instance.
        /// </summary>
        public static Effects Instance;

        // indices into Art: 0 and 2 are launch sounds (UnitAnimationManager), 1 the hit
        public enum spEffArta
        {
            Boom = 1
        }

        public List<AudioClip> Airplane = new List<AudioClip>();
        public List<AudioClip> Heavy = new List<AudioClip>();
        public List<AudioClip> Range = new List<AudioClip>();

        public List<AudioClip> Fighter = new List<AudioClip>();
        public List<AudioClip> Art = new List<AudioClip>();
        public List<AudioClip> Support = new List<AudioClip>();

        public List<AudioClip> MoveUnit = new List<AudioClip>();
        public List<AudioClip> DestroyUnit = new List<AudioClip>();

        public AudioClip bonusPickUp;

        public List<AudioClip> Music = new List<AudioClip>();
        public AudioSource MainMusic;

        /// <summary>
        /// Replaced in Start by the object's own AudioSource components, so the count and order of
        /// those components decide which source each method uses: 0 for PlaySound and StopPlaying,
        /// 1 for unit and game effects, 2 for heal, 3 for PlayHealRandomSound.
        /// </summary>
        private AudioSource[] sources = new AudioSource[3];

        /// <summary>
        /// Index of the track last started; -1 before the first pick, so no first roll can match
        /// it.
        /// </summary>
        private int curSound = -1;

        private void Start()
        {
            Instance = this;
            sources = GetComponents<AudioSource>();
            // With an empty Music list the chain is never started, so SoundPlay never indexes an
            // empty list.
            if (Music.Count > 0)
                SoundPlay();
        }

        private void SoundPlay()
        {
            // The int overload excludes the upper bound, so id lies in 0..Count-1. A repeat of the
            // last track moves to the next one and wraps: with 3 tracks and curSound 2, a roll of
            // 2 becomes 0. With one track, id stays 0.
            int id = UnityEngine.Random.Range(0, Music.Count);
            if (id == curSound) {
                if (id < Music.Count - 1)
                    id++;
                else
                    id = 0;
            }
            curSound = id;

            MainMusic.clip = Music[id];
            MainMusic.Play();
            // Volume is read again for every track, so a settings change takes effect on the next
            // track.
            MainMusic.volume = GameSettings.soundVolume;

            // The next track is scheduled after exactly this clip's length, which keeps the chain
            // going one track at a time.
            StartCoroutine(waitSoundTime(Music[id].length));
        }

        private IEnumerator waitSoundTime(float time)
        {
            yield return new WaitForSeconds(time);
            SoundPlay();
        }

        /// <summary>
        /// soundType is a plain list index. Playing reuses source 0, so a new clip cuts off the one
        /// still playing there.
        /// </summary>
        public void PlaySound(List<AudioClip> soundEffect, int soundType)
        {
            sources[0].clip = soundEffect[soundType];
            sources[0].volume = GameSettings.effectVolume;
            sources[0].Play();
        }

        public void PlayUnitEffect(List<AudioClip> soundEffect, int soundType)
        {
            sources[1].clip = soundEffect[soundType];
            sources[1].volume = GameSettings.effectVolume;
            sources[1].Play();
        }

        /// <summary>
        /// Uses source 1, the same one as PlayUnitEffect, so the two interrupt each other.
        /// </summary>
        public void PlayGameEffect(AudioClip soundEffect)
        {
            sources[1].clip = soundEffect;
            sources[1].volume = GameSettings.effectVolume;
            sources[1].Play();
        }

        public void PlayHealSound(List<AudioClip> soundEffect, int soundType)
        {
            sources[2].clip = soundEffect[soundType];
            sources[2].volume = GameSettings.effectVolume;
            sources[2].Play();
        }

        public void PlayHealRandomSound()
        {
            sources[3].volume = GameSettings.effectVolume;
            sources[3].Play();
        }

        /// <summary>
        /// Turns off looping and restores the effects volume before stopping, so the next PlaySound
        /// on source 0 starts without looping at the current setting.
        /// </summary>
        public void StopPlaying()
        {
            sources[0].loop = false;
            sources[0].volume = GameSettings.effectVolume;
            sources[0].Stop();
        }
    }
}
