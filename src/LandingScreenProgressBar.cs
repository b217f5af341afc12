/*
 * Drives a bound progress bar from weighted tasks split into a static share and a dynamic share.
 * Callers register dynamic weight with AddDynamicTask or AddPredefinedDynamicTasks, then report
 * finished weight through the Complete methods, each of which recomputes the target. A
 * non-immediate completion starts a three-second animation that Update must advance every frame.
 */
using UnityEngine;

public class LandingScreenProgressBar
{
	public const float LERP_TIME_IN_SECONDS = 3f;

	// Static ones
	public const float STATIC_PROGRESS_BAR_WEIGHT = 0.15f;
	public const float STATIC_PROGRESS_ONCREATE_WEIGHT = 0.1f;
	public const float STATIC_PROGRESS_HEALTHCHECK_WEIGHT = 0.1f;
	public const float STATIC_PROGRESS_CREATEBENTO_WEIGHT = 0.1f;
	public const float STATIC_PROGRESS_WAITHEALTHCHECK_WEIGHT = 0.1f;
	public const float STATIC_PROGRESS_ASSETBUNDLEMANIFEST_WEIGHT = 2*0.1f;
	/// <summary>
	/// Sums to 0.6, so the constructor's 0.1 alone puts the bar at 0.1 / 0.6 * 0.15 = 0.025.
	/// </summary>
	public const float ALL_STATIC_PROGRESS =
		STATIC_PROGRESS_ONCREATE_WEIGHT +
		STATIC_PROGRESS_HEALTHCHECK_WEIGHT +
		STATIC_PROGRESS_CREATEBENTO_WEIGHT +
		STATIC_PROGRESS_WAITHEALTHCHECK_WEIGHT +
		STATIC_PROGRESS_ASSETBUNDLEMANIFEST_WEIGHT;

	// Dynamic ones
	public const float DYNAMIC_PROGRESS_CSVREAD_PERFILE_WEIGHT = 0.1f;
	public const float DYNAMIC_PROGRESS_BUNDLE_1MB_WEIGHT = 0.1f;
	public const float DYNAMIC_PROGRESS_SEQUENCEDSTART_WEIGHT = 1f;
	public const float DYNAMIC_PROGRESS_READLOC_WEIGHT = 0.1f;
	public const float DYNAMIC_PROGRESS_INITLOC_WEIGHT = 0.1f;
	/// <summary>
	/// Sums to 1.2 and is registered in one call by AddPredefinedDynamicTasks.
	/// </summary>
	public const float ALL_PREDEFINED_DYNAMIC_PROGRESS =
		DYNAMIC_PROGRESS_SEQUENCEDSTART_WEIGHT +
		DYNAMIC_PROGRESS_READLOC_WEIGHT +
		DYNAMIC_PROGRESS_INITLOC_WEIGHT;

	public const float FRESH_INSTALL_RETURNING_USER_PREFILL = 0.6f;


	private UIProgressBar nguiProgressBar;

	/// <summary>
	/// Static tasks fill 0.15 of the bar and dynamic tasks fill the remaining 0.85.
	/// </summary>
	private float staticPercentage = STATIC_PROGRESS_BAR_WEIGHT;
	private float totalStaticProgress = ALL_STATIC_PROGRESS;
	private float completedStaticProgress;

	private float completedDynamicProgress;
	private float totalDynamicProgress;

	private float lastValue;

	// Lerping
	private bool lerping;
	private float lerpStartTime;
	private float lerpStartValue;

	/// <summary>
	/// Binds the progress bar given to this instance. Also prefills the static values into the value calculations
	/// </summary>
	/// <param name="barToBindTo">Bar to bind to.</param>
	/// <param name="includeStaticTasks">Whether to add all the static progress weights as completed or not</param>
	public LandingScreenProgressBar(UIProgressBar barToBindTo, bool includeStaticTasks = true)
	{
		completedStaticProgress = 0f;
		completedDynamicProgress = 0f;

		nguiProgressBar = barToBindTo;
		// With both static values at zero, the dynamic fraction fills the whole bar and
		// UpdateValue skips the static term.
		if(!includeStaticTasks) {	// For deployment builds turn these weights off
			staticPercentage = 0f;
			totalStaticProgress = 0f;
		}
		else CompleteStaticPortion(STATIC_PROGRESS_ONCREATE_WEIGHT, true);
	}

	private void UpdateValue(bool completeImmediately)
	{
		float value = 0f;

		// Zero totals are skipped to avoid dividing by zero, so with no dynamic tasks registered
		// the bar stops at the static share.
		if(totalStaticProgress != 0f)
			value += (completedStaticProgress / totalStaticProgress) * staticPercentage;

		if(totalDynamicProgress != 0f)
			value += (completedDynamicProgress / totalDynamicProgress) * (1f - staticPercentage);

		if(value != lastValue)
		{
			if(completeImmediately)
			{
				nguiProgressBar.value = value;
				lerping = false;
			}
			else
			{
				// The bar snaps to the previous target first, so a call during an animation
				// restarts it from that target.
				nguiProgressBar.value = lastValue;
				lerping = true;
				lerpStartTime = Time.time;
				lerpStartValue = lastValue;
			}
		}

		lastValue = value;
	}
		
	public void AddDynamicTask(float weight)
	{
		totalDynamicProgress += weight;
	}

	/// <summary>
	/// Adds the predefined dynamic tasks (assuming all of them always happen atomically before the scene loads)
	/// </summary>
	public void AddPredefinedDynamicTasks()
	{
		AddDynamicTask(ALL_PREDEFINED_DYNAMIC_PROGRESS);
	}

	public void LockDynamicPortion()
	{
		// The completed dynamic weight becomes the whole dynamic share, but the bar only shows
		// this at the next Complete call.
		totalDynamicProgress = completedDynamicProgress;
	}

	public void CompleteStaticPortion(float weight, bool completeImmediately = false)
	{
		completedStaticProgress += weight;
		UpdateValue(completeImmediately);
	}

	public void CompleteDynamicPortion(float weight, bool completeImmediately = false)
	{
		completedDynamicProgress += weight;
		UpdateValue(completeImmediately);
	}


	public void Update()
	{
		if(lerping)
		{
			// Elapsed time as a fraction of three seconds, so 1.5 seconds gives 0.5.
			float deltaTime = (Time.time - lerpStartTime) / LERP_TIME_IN_SECONDS;
			float lerpValue = Mathf.Lerp(lerpStartValue, lastValue, deltaTime);

			if(deltaTime >= 1)
			{
				lerping = false;
				nguiProgressBar.value = lastValue;
			}
			else
			{
				nguiProgressBar.value = lerpValue;
			}
		}
	}
}
