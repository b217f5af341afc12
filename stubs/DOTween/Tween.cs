// Stand-in for DOTween's DG.Tweening.Tween: a timed change with an ease, loops and callbacks. Played by DOTween
// on the frame loop, or by the Sequence that holds it.
namespace DG.Tweening
{
	public abstract class Tween
	{
		public object id;

		internal float delay;
		internal int loops = 1;
		internal LoopType loopType = LoopType.Restart;
		internal Ease easeType = Ease.OutQuad;
		internal TweenCallback onStart;
		internal TweenCallback onUpdate;
		internal TweenCallback onComplete;
		internal bool isPlaying = true;
		internal bool active = true;
		internal bool inSequence;

		private float elapsed;
		private bool started;
		private bool completed;

		internal abstract float Duration { get; }

		internal float FullDuration
		{
			get { return loops < 0 ? float.PositiveInfinity : Duration * loops; }
		}

		internal bool IsComplete
		{
			get { return completed; }
		}

		// Called once before the first step: tweeners read their start values here.
		internal virtual void Startup()
		{
		}

		// Sets the tween to a point of one loop, from 0 (start) to 1 (end), before easing.
		internal abstract void Apply(float position);

		internal void Advance(float deltaTime)
		{
			if (!active || !isPlaying || completed)
			{
				return;
			}
			elapsed += deltaTime;
			if (elapsed >= delay)
			{
				GoTo(elapsed - delay);
			}
		}

		// Moves the tween to a time counted from its start (after its delay), across its loops.
		internal void GoTo(float time)
		{
			if (!active || completed || time < 0f)
			{
				return;
			}
			if (!started)
			{
				started = true;
				Startup();
				if (onStart != null)
				{
					onStart();
				}
			}
			float duration = Duration;
			bool done = time >= FullDuration;
			float position;
			if (duration <= 0f)
			{
				position = 1f;
			}
			else if (done)
			{
				position = loopType == LoopType.Yoyo && loops % 2 == 0 ? 0f : 1f;
			}
			else
			{
				int loop = (int)(time / duration);
				position = (time - loop * duration) / duration;
				if (loopType == LoopType.Yoyo && loop % 2 == 1)
				{
					position = 1f - position;
				}
			}
			Apply(position);
			if (onUpdate != null)
			{
				onUpdate();
			}
			if (done)
			{
				completed = true;
				if (onComplete != null)
				{
					onComplete();
				}
			}
		}
	}
}
