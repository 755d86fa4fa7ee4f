/*
 * Plays background music and sound effects through the AudioSource components on its own
 * GameObject, reached through the static Instance, which is assigned only in Start. When Music has
 * clips, Start begins an endless loop: SoundPlay picks a track, and a coroutine waits for the
 * track's length before calling SoundPlay again. Each effect method drives a fixed source index,
 * so sounds sent to the same index cut each other off. Volumes are read from GameSettings on every
 * play.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace melritec.unity.cosmo
{
	public class Effects : MonoBehaviour
	{
		public static Effects Instance;
		private AudioSource[] sources = new AudioSource[3];
		private int curSound = -1;
		public AudioClip bonusPickUp;
		public AudioSource MainMusic;
		public AudioSource Click;
		public List<AudioClip> Airplane = new List<AudioClip>();
		public List<AudioClip> Heavy = new List<AudioClip>();
		public List<AudioClip> Range = new List<AudioClip>();
		public List<AudioClip> Fighter = new List<AudioClip>();
		public List<AudioClip> Art = new List<AudioClip>();
		public List<AudioClip> Support = new List<AudioClip>();
		public List<AudioClip> MoveUnit = new List<AudioClip>();
		public List<AudioClip> DestroyUnit = new List<AudioClip> ();
		public List<AudioClip> Music = new List<AudioClip>();

		private void Start()
		{
			Instance = this;
			// Replaces the three-slot array with the actual components; the methods below index it
			// directly, so the object needs as many sources as the highest index they use.
			sources = GetComponents<AudioSource>();
			if(Music.Count > 0){
				SoundPlay();
			}
		}

		private void SoundPlay(){
			// Avoids repeating the previous track by stepping to the next index and wrapping at
			// the end: with three tracks and track 2 just played, a roll of 2 becomes 0.
			int soundId = Random.Range(0,Music.Count);
			if(soundId == curSound){
				if(soundId < Music.Count-1){
					soundId++;
				}else{
					soundId=0;
				}
			}
			curSound = soundId;
			MainMusic.clip = Music[soundId];
			MainMusic.Play();
			MainMusic.volume = GameSettings.MusicVolume;
			StartCoroutine(waitSoundTime(Music[soundId].length));
		}

		IEnumerator waitSoundTime(float time){
			yield return new WaitForSeconds(time);
			SoundPlay();
		}

		public void PlaySound(List<AudioClip> soundEffect, int soundType)
		{
			// An index at or past the number of sources falls back to clip sources.Length-1: with
			// three sources, soundType 5 plays clip 2.
			if(soundType < sources.Length){
				sources[0].clip = soundEffect[soundType];
			}else{
				sources[0].clip = soundEffect[sources.Length-1];
			}
			sources[0].volume = GameSettings.SoundVolume;
			sources[0].Play();
		}

		public void PlayUnitEffect(List<AudioClip> soundEffect, int soundType)
		{
			sources[1].clip = soundEffect[soundType];
			sources[1].volume = GameSettings.SoundVolume;
			sources[1].Play();
		}

		public void PlayGameEffect(AudioClip soundEffect)
		{
			sources[1].clip = soundEffect;
			sources[1].volume = GameSettings.SoundVolume;
			sources[1].Play();
		}

		public void PlayHealSound(List<AudioClip> soundEffect, int soundType)
		{
			sources[2].clip = soundEffect[soundType];
			sources[2].volume = GameSettings.SoundVolume;
			sources[2].Play();
		}

		public void PlayHealRandomSound()
		{
			sources[3].volume = GameSettings.SoundVolume;
			sources[3].Play();
		}

		public void StopPlaying()
		{
			sources[0].loop = false;
			sources[0].volume = GameSettings.SoundVolume;
			sources[0].Stop();
		}

	}
}
