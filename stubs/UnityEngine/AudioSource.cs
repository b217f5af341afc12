// Stand-in for Unity's UnityEngine.AudioSource: holds its clip and settings; "playing" lasts the clip's length in game time; no
// sound: it prints what starts, what stops and what fades out (its volume down to 0).
namespace UnityEngine
{
	public class AudioSource : Behaviour
	{
		float startedAt = -1f;
		bool paused;
		float level = 1f;

		public AudioClip clip { get; set; }

		public float volume
		{
			get { return level; }
			set
			{
				if (level > 0f && value <= 0f && isPlaying)
					Print("fades out");
				level = value;
			}
		}

		public float pitch { get; set; } = 1f;

		public bool loop { get; set; }

		public bool playOnAwake { get; set; } = true;

		public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }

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

		// A source set to play on awake plays its clip each time it is enabled (a pool's copy as it spawns).
		internal override void OnEnabled()
		{
			if (playOnAwake && clip != null)
				Play();
		}

		public void Play()
		{
			startedAt = Time.time;
			paused = false;
			Print("plays");
		}

		void Print(string what)
		{
			System.Console.WriteLine("[audio] {0} {1} {2}", name, what, clip != null ? clip.name : "no clip");
		}

		public void Stop()
		{
			if (isPlaying)
				Print("stops");
			startedAt = -1f;
			paused = false;
		}
	}
}
