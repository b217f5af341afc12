// Stand-in for Unity's UnityEngine.Audio.AudioMixerGroup.
namespace UnityEngine.Audio
{
	public class AudioMixerGroup : Object
	{
		public AudioMixer audioMixer { get; set; }
	}
}
