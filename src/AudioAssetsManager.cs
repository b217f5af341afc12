using UnityEngine;

// Class: AudioAssetsManager
//
// Finds the audio prefab of a sound label in the resources.
//
public static class AudioAssetsManager
{
	public static AudioClipAsset GetAudioClipAsset(string label)
	{
		if (string.IsNullOrEmpty(label))
		{
			return null;
		}
		GameObject prefab = Resources.Load<GameObject>(label);
		return prefab != null ? new AudioClipAsset(prefab) : null;
	}
}
