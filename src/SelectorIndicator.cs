/*
 * Tracks a timed fill from zero to one after StartLoading. Update sets loadingPercentage from the
 * time elapsed since the start divided by loadingToolTipDuration. IsComplete turns true once the
 * fill reaches exactly one. StopLoading flags the cancellation and zeroes the state.
 */
using UnityEngine;

public class SelectorIndicator : MonoBehaviour
{
	public static void set_defaultColor()
	{
	}

	public bool IsComplete
	{
		get { return loadingPercentage == 1f; }
	}

	public bool CancelledLoading
	{
		get; private set;
	}

	private float loadingToolTipDuration = 0.1f;
	private float clickTime = 0.0f;
	private float clickChecker = 0.0f;
	private float clickDiff = 0.0f;
	private float loadingPercentage = 0f;
	private bool isActive = false;

	public void StartLoading()
	{
		CancelledLoading = false;
		clickTime = Time.time;
		isActive = true;
	}

	public void SetPercentage(float percentage)
	{
		loadingPercentage = percentage;
	}

	void Update()
	{
		clickChecker = Time.time;
		clickDiff = clickChecker - clickTime;

		if(clickTime != 0 && isActive)
		{
			// Example: 0.05 s after the start with a 0.1 s duration gives 0.5. From 0.1 s onward,
			// Clamp holds the value at exactly 1. While active, this overwrites any value set
			// through SetPercentage.
			loadingPercentage = Mathf.Clamp(clickDiff / loadingToolTipDuration, 0.0f, 1);
		}
	}

	public void StopLoading()
	{
		CancelledLoading = true;
		clickTime = 0.0f;
		isActive = false;
		loadingPercentage = 0f;
	}
}
