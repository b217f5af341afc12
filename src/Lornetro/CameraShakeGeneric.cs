/*
 * Shakes the transform's local position around the position captured in Awake. It combines a timed
 * random jitter, a decaying oscillating spring offset and an optional continuous jitter. Callers
 * start a timed shake through an Activate overload. ActivateInternal raises amplitude or duration
 * only when the new request exceeds what is already running, so a weaker overlapping request does
 * not restart a stronger shake. LateUpdate counts currentTime down, scales the jitter by
 * amplitudeCurve and the spring by springFalloffCurve, and calls Reset when time runs out.
 */
using UnityEngine;
namespace Lornetro {
public class CameraShakeGeneric : MonoBehaviour
{
	[Tooltip( "Controls the amplitude falloff over time" )]
	public AnimationCurve amplitudeCurve = new AnimationCurve( new Keyframe( 0, 1, 1, 1 ), new Keyframe( 1, 0, 0, 0 ) );
	[Tooltip( "Controls the relative amount of shake amplitude per axis as a percent between 0 and 1" )]
	public Vector3 constraintPercent = Vector3.one;

	/// <summary>
	/// Current spring offset added to the position; rebuilt at the end of each shaking frame from
	/// springDirection and springAngle.
	/// </summary>
	private Vector3 spring = Vector3.zero;
	[Tooltip( "Controls the force direction of the spring in screen space" )]
	public Vector3 springDirection = Vector3.zero;
	[Tooltip( "Controls the the spring's oscillating sine wave degree angle increment per frame" )]
	public float springOscillationRate = 10f;
	[Tooltip( "Controls the spring falloff over time" )]
	public AnimationCurve springFalloffCurve = new AnimationCurve( new Keyframe( 0, 1, 1, 1 ), new Keyframe( 1, 0, 0, 0 ) );

	public float durationDefault = 0.5f;
	public float durationCap = 2f;
	private float duration;
	public float amplitudeDefault = 0.1f;
	public float amplitudeCap = 2.0f;
	private float amplitude;
	private float continuousAmplitude;

	private Vector3 origPosition;
	private float springAngle;

	void Awake()
	{
		// Captured once; Reset and every shaking frame write positions relative to it, overwriting
		// any other local movement.
		origPosition = transform.localPosition;
	}

	public void SetSpring( Vector3 direction )
	{
		springDirection = direction;
	}

	public void Activate()
	{
		Activate( amplitudeDefault, durationDefault );
	}

	public void Activate( float shakeAmount, float shakeDuration )
	{
		// Zeroes the spring only for the first frame; from the next frame LateUpdate rebuilds it
		// from the stored springDirection.
		spring = Vector3.zero;
		springAngle = 0;
		ActivateInternal( shakeAmount, shakeDuration );
	}

	public void Activate( float shakeAmount, float shakeDuration, Vector3 shakeConstraintPercent, Vector3 springDirection, float springOscillationRate )
	{
		this.constraintPercent = shakeConstraintPercent;
		this.springOscillationRate = springOscillationRate;
		this.springDirection = springDirection;
		// Unlike the simpler overload, the spring starts at the full springDirection offset.
		this.spring = springDirection;
		this.springAngle = 0;
		ActivateInternal( shakeAmount, shakeDuration );
	}

	void ActivateInternal( float shakeAmount, float shakeDuration )
	{
		// check if a stronger camera shake is already active. if so, don't restart shake. will lessen cases of camera jerking and jumping due to multiple overlapping shake sources. 
		float currentAmplitude = 0;
		// Example: with amplitude 1, duration 0.5 and currentTime 0.25, percentComplete is 0.5 and
		// currentAmplitude is amplitudeCurve(0.5); a request below that leaves amplitude
		// unchanged.
		if ( currentTime > 0 && duration > 0 ) 
		{
			float percentComplete = 1 - ( currentTime / duration );
			currentAmplitude = amplitude * amplitudeCurve.Evaluate( percentComplete );
		}

		if ( shakeAmount > currentAmplitude )
		{
			amplitude = shakeAmount;
			if ( amplitude > amplitudeCap )
				amplitude = amplitudeCap;
		}

		// Compared with the remaining time, not the old duration, and decided separately from
		// amplitude: a 0.3 s request while 0.2 s remain resets both duration and currentTime to
		// 0.3, capped at durationCap.
		if ( shakeDuration > currentTime )
		{
			duration = shakeDuration;
			if ( duration > durationCap )
				duration = durationCap;
			currentTime = duration;
		}
	}

	public void ActivateContinuous( float shakeAmount )
	{
		continuousAmplitude = shakeAmount;
	}

	/// <summary>
	/// Stops both the timed and the continuous shake and snaps back to origPosition. In the editor,
	/// Unity also calls a MonoBehaviour method with this name when the component is reset.
	/// </summary>
	public void Reset()
	{
		currentTime = 0;
		amplitude = 0;
		continuousAmplitude = 0;
		transform.localPosition = origPosition;
	}

	float currentTime;

	/// <summary>
	/// Inspector toggle: setting it fires one default Activate on the next LateUpdate and then
	/// clears itself.
	/// </summary>
	public bool test;

	public void LateUpdate()
	{
		if (test )
		{
			Activate();
			test = false;
		}

		if ( currentTime > 0 )
		{
			Vector3 randomInsideSphere = Random.insideUnitSphere * amplitude;
			randomInsideSphere.x *= constraintPercent.x;
			randomInsideSphere.y *= constraintPercent.y;
			randomInsideSphere.z *= constraintPercent.z;

			// Runs from 0 at activation to 1 as currentTime reaches 0.
			float percentComplete = 1 - ( currentTime / duration );
			float falloffAmplitude = amplitudeCurve.Evaluate( percentComplete );
			randomInsideSphere *= falloffAmplitude;

			float falloffSpring = springFalloffCurve.Evaluate( percentComplete );
			// spring was rebuilt from springDirection at the end of the previous frame, so the
			// falloff applies once per frame and does not compound across frames.
			spring *= falloffSpring;

			transform.localPosition = spring + randomInsideSphere + origPosition;

			currentTime -= Time.deltaTime;
			// Reset restores origPosition at once, so the position set just above is discarded on
			// the final frame.
			if ( currentTime <= 0 )
				this.Reset();

			springAngle += ( springOscillationRate * Time.deltaTime );
			
			float cos = Mathf.Cos( springAngle );
			// The offset is springDirection times (1 + cos), so it swings between zero and twice
			// springDirection.
			spring = springDirection + new Vector3( springDirection.x * cos, springDirection.y * cos, springDirection.z * cos );
		}

		if ( continuousAmplitude > 0 )
		{
			Vector3 randomInsideSphere = Random.insideUnitSphere * continuousAmplitude;
			randomInsideSphere.x *= constraintPercent.x;
			randomInsideSphere.y *= constraintPercent.y;
			randomInsideSphere.z *= constraintPercent.z;

			// The continuous jitter ignores both curves. It stacks on the timed shake's position
			// while one runs and otherwise on origPosition, so it never drifts.
			transform.localPosition = ( currentTime > 0 ? transform.localPosition : origPosition ) + randomInsideSphere;
		}
	}
}
}
