// Stand-in for Unity's UnityEngine.AudioSource: holds its clip and settings; "playing" lasts the clip's length in game time; no sound.
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float startedAt = -1f;
		bool paused;

		public AudioClip clip { get; set; }

		public float volume { get; set; } = 1f;

		public float pitch { get; set; } = 1f;

		public bool loop { get; set; }

		public bool playOnAwake { get; set; } = true;

		public int priority { get; set; } = 128;

		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

		public float time
		{
			get { return isPlaying ? Time.time - startedAt : 0f; }
			set { startedAt = Time.time - value; }
		}

		public bool isPlaying
		{
			get
			{
				if (startedAt < 0f || paused)
					return false;
				if (loop)
					return true;
				return clip != null && Time.time - startedAt < clip.length;
			}
		}

		public void Play()
		{
			startedAt = Time.time;
			paused = false;
		}

		public void Play(ulong delay)
		{
			Play();
		}

		public void Stop()
		{
			startedAt = -1f;
			paused = false;
		}

		public void Pause()
		{
			paused = true;
		}
	}
}
