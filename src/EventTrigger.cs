using System;
using UnityEngine;

/// <summary>
/// Base event trigger.
/// </summary>
public class EventTrigger : MonoBehaviour
{
	[SerializeField] protected bool switchActiveOnBegin = true;
	
	public event Action<EventTrigger> OnComplete;
	
	/// <summary>
	/// Dispatchs the complete.
	/// </summary>
	protected virtual void DispatchComplete()
	{
		if(OnComplete != null)
			OnComplete(this);
	}
	
	
	/// <summary>
	/// Begin this instance.
	/// </summary>
	public virtual void Begin()
	{
		if(switchActiveOnBegin)
		{
			gameObject.SetActive(false);
			gameObject.SetActive(true);
		}
		
		DispatchComplete();
	}
		
	
	/// <summary>
	/// End this instance.
	/// </summary>
	public virtual void End()
	{
	}
}
