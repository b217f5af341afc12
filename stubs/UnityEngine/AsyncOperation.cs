// Stand-in for Unity's UnityEngine.AsyncOperation: an operation that is done at once or when its work completes.
using System;

namespace UnityEngine
{
	/// <summary>
	/// Reports done once built finished or once Finish runs; priority is only stored, unlike Unity,
	/// where it orders pending loads.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		bool finished;
		bool loaded;
		bool completedRaised;
		Action<AsyncOperation> completedHandlers;

		public AsyncOperation()
		{
			allowSceneActivation = true;
		}

		internal AsyncOperation(bool finished) : this()
		{
			this.finished = finished;
		}

		public bool isDone
		{
			get { return finished; }
		}

		public bool allowSceneActivation { get; set; }

		public int priority { get; set; }

		internal void MarkLoaded()
		{
			loaded = true;
		}

		internal void Finish()
		{
			finished = true;
			Complete();
		}

		internal void Complete()
		{
			if (completedRaised || completedHandlers == null)
				return;
			completedRaised = true;
			completedHandlers(this);
		}
	}
}
