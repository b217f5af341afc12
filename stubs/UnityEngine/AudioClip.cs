// Stand-in for Unity's UnityEngine.AudioClip: a named sound of a length; nothing plays.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }

		public int samples { get; set; }

		public int channels { get; set; } = 2;

		public int frequency { get; set; } = 44100;

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
		}
	}
}
