/*
 * Fires one CameraShakeGeneric shake with this component's settings each time it is enabled,
 * optionally after activationDelay seconds. OnEnable either arms delayCount or sets trigger.
 * Update counts the delay down, then calls the full Activate overload once and clears trigger.
 * When amplitude or duration is not positive, it logs an error instead of shaking.
 */
using UnityEngine;
namespace Lornetro {
public class CameraShakeGenericTrigger : MonoBehaviour
{
	[Tooltip( "Delay the triggering of the camera shake by a number of seconds" )]
	public float activationDelay;
	float delayCount;
	bool trigger;
	public CameraShakeGeneric cameraShake;
	[Tooltip( "Controls how large the shake will be in screen space" )]
	public float amplitude = 0.1f;
	[Tooltip( "Controls how long the shake will last for in seconds" )]
	public float duration = 0.5f;
	[Tooltip( "Controls the relative amount of shake amplitude per axis as a percent between 0 and 1" )]
	public Vector3 constraintPercent = Vector3.one;
	[Tooltip( "Controls the force direction of the spring in screen space" )]
	public Vector3 springDirection = Vector3.zero;
	[Tooltip( "Controls the the spring's oscillating sine wave degree angle increment per frame" )]
	public float springOscillationRate = 10f;

	void Awake()
	{
		// On first activation OnEnable also runs after this, re-arming the same state rather than
		// queueing a second shake.
		OnEnable();
	}

	protected virtual void OnEnable()
	{
		if ( activationDelay > 0 )
			delayCount = activationDelay;
		else
			trigger = true;
	}

	void Update()
	{
		// With no cameraShake assigned nothing counts down, so a pending trigger waits until one
		// is assigned.
		if ( cameraShake != null )
		{
			if ( delayCount > 0 )
			{
				delayCount -= Time.deltaTime;
				if ( delayCount <= 0 )
					trigger = true;
			}
			if ( trigger )
			{
				if ( amplitude > 0 && duration > 0 )
					cameraShake.Activate( amplitude, duration, constraintPercent, springDirection, springOscillationRate );
				else
					GARLETORDebug.LogError( "CameraShakeGenericTrigger - amplitude or duration is <= 0. amplitude:" + amplitude + " duration:" + duration );
				trigger = false;
			}
		}
	}
}
}
