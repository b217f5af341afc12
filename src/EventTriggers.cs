using UnityEngine;

public class EventTriggers : EventTrigger
{
	public bool IsPlaying { get; private set; }

	[SerializeField] private EventTrigger[] triggers;
	[SerializeField] private EventTrigger leaderTrigger; // this trigger decides when all will be completed

	private int activeIndex = -1;


	/// <summary>
	/// Begin this instance.
	/// </summary>
	public override void Begin()
	{
		int length = triggers.Length;
		EndActiveTrigger();

		if(length <= 0)
		{
			DispatchComplete();
			return;
		}
		
		
		if(leaderTrigger == null)
		{
			activeIndex = 0;
			BeginActiveTrigger();
		}
		else
		{
			IsPlaying = true;
			for(int i=0; i< length; i++)
			{
				EventTrigger trigger = triggers[i];
				trigger.OnComplete -= ShowNext;
				trigger.OnComplete -= Complete;
				if(trigger == leaderTrigger)
					activeIndex = i;

				trigger.OnComplete += Complete;
				trigger.Begin();
			}
		}
	}
	
	
	
	/// <summary>
	/// End this instance.
	/// </summary>
	public override void End()
	{
		EndActiveTrigger();
		IsPlaying = false;
		base.End();
	}
	
	
	/// <summary>
	/// Complete the specified trigger.
	/// </summary>
	/// <param name="trigger">Trigger.</param>
	private void Complete(EventTrigger trigger)
	{
		
		if(trigger == leaderTrigger)
		{
			EndActiveTrigger();
			DispatchComplete();
		}
		else
		{
			trigger.OnComplete -= Complete;
			trigger.End();
		}	
	}
	
	
	/// <summary>
	/// Gets the active trigger.
	/// </summary>
	/// <returns>The active trigger.</returns>
	public EventTrigger GetActiveTrigger()
	{
		if(triggers != null && activeIndex >= 0 && triggers.Length > activeIndex)
			return triggers[activeIndex];
		
		return null;
	}
	
	
	/// <summary>
	/// Begins the active trigger.
	/// </summary>
	private void BeginActiveTrigger()
	{
		EventTrigger active = GetActiveTrigger();
		if(active != null)
		{
			IsPlaying = true;
			active.OnComplete -= ShowNext;
			active.OnComplete += ShowNext;
			active.Begin();
		}
		else
			DispatchComplete();
	}
	
	
	/// <summary>
	/// Ends the active trigger.
	/// </summary>
	private void EndActiveTrigger()
	{
		EventTrigger active = GetActiveTrigger();
		if(active != null)
		{
			active.OnComplete -= ShowNext;
			active.OnComplete -= Complete;
			active.End();
		}
	}
	
	
	/// <summary>
	/// Shows the next.
	/// </summary>
	/// <param name="trigger">Trigger.</param>
	private void ShowNext(EventTrigger trigger)
	{
		EndActiveTrigger();
		activeIndex ++;
		BeginActiveTrigger();
	}
	
	
	/// <summary>
	/// Called when this instance is completed.
	/// </summary>
	protected override void DispatchComplete()
	{
		IsPlaying = false;
		base.DispatchComplete();
	}
}
