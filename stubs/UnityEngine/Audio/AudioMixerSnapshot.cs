// Stand-in for Unity's UnityEngine.Audio.AudioMixerSnapshot: a mixer state that can be made current.
namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		public AudioMixer audioMixer { get; set; }

		public static AudioMixerSnapshot Current { get; private set; }

		public void TransitionTo(float timeToReach)
		{
			Current = this;
		}
	}
}
