// Stand-in for Unity's UnityEngine.Audio.AudioMixer: keeps the exposed float values set on it, printing each change.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
	/// <summary>
	/// SetFloat accepts any name, unlike Unity, which rejects unexposed parameters; no groups are
	/// ever listed.
	/// </summary>
	public class AudioMixer : Object
	{
		readonly Dictionary<string, float> values = new Dictionary<string, float>();

		public bool SetFloat(string name, float value)
		{
			float before;
			if (!values.TryGetValue(name, out before) || before != value)
				System.Console.WriteLine("[audio] mixer {0} = {1} dB", name, value);
			values[name] = value;
			return true;
		}

		public bool GetFloat(string name, out float value)
		{
			return values.TryGetValue(name, out value);
		}

		readonly System.Collections.Generic.List<AudioMixerGroup> groups = new System.Collections.Generic.List<AudioMixerGroup>();

		public AudioMixerGroup[] FindMatchingGroups(string subPath)
		{
			return groups.FindAll(g => subPath == null || g.name.Contains(subPath)).ToArray();
		}
	}
}
