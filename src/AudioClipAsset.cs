using System.Collections.Generic;
using UnityEngine;

// Class: AudioClipAsset
//
// An audio prefab under a sound label and the clips of its audio sources.
//
public class AudioClipAsset
{
	public GameObject prefab;

	private readonly List<AudioClip> clips = new List<AudioClip>();

	public AudioClipAsset(GameObject prefab)
	{
		this.prefab = prefab;
		foreach (AudioSource source in prefab.GetComponents<AudioSource>())
		{
			if (source.clip != null)
			{
				clips.Add(source.clip);
			}
		}
	}

	public int GetPrefabIndex(string clipName)
	{
		return clips.FindIndex(clip => clip.name == clipName);
	}

	public AudioClip GetAudioClip(int index)
	{
		return index >= 0 && index < clips.Count ? clips[index] : null;
	}
}
