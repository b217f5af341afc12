using System.Collections.Generic;
using System.Reflection;
using PathologicalGames;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	[Collection("FrameLoop")]
	public class AudioTests
	{
		static void Set(object target, string field, object value)
		{
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		// The AudioManager as its prefab would be: a spawn pool, a one-shot prefab, the master mixer, its
		// front-end snapshot and two music sources to cross-fade between.
		static AudioManager MakeAudioManager(out AudioMixer mixer, out AudioSource first, out AudioSource second)
		{
			FrameLoop.Reset();
			AudioManager.ResetStaticVariables();
			GameObject go = new GameObject("AudioManager");
			go.AddComponent<SpawnPool>();
			first = new GameObject("Music1").AddComponent<AudioSource>();
			second = new GameObject("Music2").AddComponent<AudioSource>();
			first.transform.SetParent(go.transform, false);
			second.transform.SetParent(go.transform, false);
			GameObject oneShot = new GameObject("SfxOneShot");
			oneShot.AddComponent<AudioSource>();
			mixer = new AudioMixer();
			AudioManager manager = go.AddComponent<AudioManager>();
			Set(manager, "masterMixer", mixer);
			Set(manager, "frontEndMusicSnap", new AudioMixerSnapshot { audioMixer = mixer });
			Set(manager, "frontEndMusicGroup", new AudioMixerGroup { audioMixer = mixer });
			Set(manager, "musicAudioSourceList", new List<AudioSource> { first, second });
			Set(manager, "sfxOneShotPrefab", oneShot);
			Set(manager, "maximumSFXVolumeDB", 0f);
			Set(manager, "maximumMusicVolumeDB", 10f);
			manager.Initialize();
			return manager;
		}

		static AudioClip Clip(string name, float length)
		{
			return new AudioClip { name = name, length = length };
		}

		[Fact]
		public void FrontEndMusicCrossFadesFromTheOldTrackToTheNew()
		{
			AudioMixer mixer;
			AudioSource first, second;
			AudioManager audio = MakeAudioManager(out mixer, out first, out second);

			// Sets the fade time; an empty name loads nothing.
			audio.PlayFrontEndMusic("", 0.5f, false);
			audio.PlayFrontEndMusic(Clip("home", 60f));
			FrameLoop.RunFrames(30);
			Assert.Equal("home", first.clip.name);
			Assert.True(first.isPlaying);
			Assert.Equal(1f, first.volume);
			Assert.True(audio.IsPlayingMusic);

			audio.PlayFrontEndMusic(Clip("store", 60f));
			Assert.Equal("store", second.clip.name);
			FrameLoop.RunFrames(3);
			Assert.True(first.volume < 1f && first.volume > 0f);
			Assert.True(second.volume > 0f && second.volume < 1f);
			FrameLoop.RunFrames(30);
			Assert.Equal(0f, first.volume);
			Assert.Equal(1f, second.volume);

			// The track already playing is not started over on another source.
			audio.PlayFrontEndMusic(Clip("store", 60f));
			Assert.Equal("home", first.clip.name);
		}

		[Fact]
		public void VolumeSlidersSetTheMixerInDecibelsAndZeroMutes()
		{
			AudioMixer mixer;
			AudioSource first, second;
			AudioManager audio = MakeAudioManager(out mixer, out first, out second);

			audio.SFXVolume = 0.5f;
			audio.MusicVolume = 0.5f;
			float sfx, music;
			Assert.True(mixer.GetFloat("SFXVolume", out sfx));
			Assert.True(mixer.GetFloat("MusicVolume", out music));
			Assert.Equal(-40f, sfx);
			Assert.Equal(-35f, music);

			audio.MusicVolume = 0f;
			mixer.GetFloat("MusicVolume", out music);
			Assert.Equal(-80f, music);
		}

		[Fact]
		public void OneShotSoundIsSpawnedFromThePoolAndReturnedWhenTheClipEnds()
		{
			AudioMixer mixer;
			AudioSource first, second;
			AudioManager audio = MakeAudioManager(out mixer, out first, out second);

			audio.PlaySound(Clip("click", 0.2f));
			Assert.True(audio.IsPlayingAnyAudioSource);
			FrameLoop.RunFrames(15);
			Assert.False(audio.IsPlayingAnyAudioSource);
		}
	}
}
