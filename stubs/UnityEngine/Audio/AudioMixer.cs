// Stand-in for Unity's UnityEngine.Audio.AudioMixer: keeps the exposed float values set on it.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return values.TryGetValue(name, out value);
		}

		public bool ClearFloat(string name)
		{
			return values.Remove(name);
		}

		readonly System.Collections.Generic.List<AudioMixerGroup> groups = new System.Collections.Generic.List<AudioMixerGroup>();

		/// <summary>Stand-in only: adds a group to this mixer.</summary>
		public AudioMixerGroup AddGroup(string name)
		{
			AudioMixerGroup g = new AudioMixerGroup { name = name, audioMixer = this };
			groups.Add(g);
			return g;
		}

		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			return groups.FindAll(g => subPath == null || g.name.Contains(subPath)).ToArray();
		}

		public AudioMixerSnapshot FindSnapshot(string name)
		{
			return new AudioMixerSnapshot { name = name, audioMixer = this };
		}
	}
}
