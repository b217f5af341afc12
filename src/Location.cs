/*
 * Represents one clickable map node whose look is driven entirely through Animator parameters:
 * STATE and SNAP_LOCATION for the node, and LASER_STATE and SNAP_LASER for its link, all zeroed on
 * Start. A manager pushes LocationAnimationState values in through the SetAnimator methods and
 * supplies a click callback. OnClick forwards that callback with the locator number unless a
 * blocking screen is on top. OrientToNext stretches a child transform toward another node to draw
 * the link between them.
 */
using System;
using UnityEngine;
using online.common.services;

public class Location : MonoBehaviour
{
	public int LocatorNumber
	{
		get
		{
			return this.locatorNumber;
		}
	}

	public Animator Animator
	{
		get
		{
			// Cached on first use, so the first child Animator found is kept from then on.
			if (this.animator == null)
			{
				this.animator = base.GetComponentInChildren<Animator>();
			}
			return this.animator;
		}
	}

	public Transform GetPointScaleTransform()
	{
		// A transform assigned in the inspector is used as is; otherwise the first child named
		// BoneL003 is cached. If no child has that name the result stays null and the search
		// repeats on every call.
		if (this.pointScaleTransform == null)
		{
			Transform[] componentsInChildren = base.GetComponentsInChildren<Transform>();

			foreach (Transform transform in componentsInChildren)
			{
				if (transform.name == "BoneL003")
				{
					this.pointScaleTransform = transform;
					break;
				}
			}
		}
		return this.pointScaleTransform;
	}

	private void Start()
	{
		this.Animator.SetBool("SNAP_LOCATION", false);
		this.Animator.SetBool("SNAP_LASER", false);
		this.Animator.SetInteger("STATE", 0);
		this.Animator.SetInteger("LASER_STATE", 0);
		this.Animator.SetInteger("PREVIOUS_STATE", 0);
	}

	public void SetClickCallback(Action<int, Transform> OnClickAction)
	{
		this.OnClickAction = OnClickAction;
	}

	public void OrientToNext(Location nextLocation)
	{
		// Skipped when the other node has no such transform or it is inactive, which leaves this
		// link's orientation and scale unchanged.
		if (nextLocation != null && nextLocation.GetPointScaleTransform() != null && nextLocation.GetPointScaleTransform().gameObject.activeSelf)
		{
			// Aims along the gap and sets local z to its length, so nodes 5 units apart give a z
			// scale of 5. The GetPointScaleTransform call here also fills the cached field used on
			// the lines below.
			Vector3 vector = nextLocation.GetPointScaleTransform().position - this.GetPointScaleTransform().position;
			this.pointScaleTransform.forward = vector;
			Vector3 localScale = this.pointScaleTransform.localScale;
			localScale.z = vector.magnitude;
			this.pointScaleTransform.localScale = localScale;
		}
	}

	public void SetAnimatorState(LocationAnimationState state)
	{
		this.SetAnimatorLocationState(state);
		this.SetAnimatorLaserState(state);
	}

	public void SetAnimatorLocationState(LocationAnimationState state)
	{
		this.Animator.SetBool("SNAP_LOCATION", state.playTransition);
		this.Animator.SetInteger("STATE", (int)state.currentState);
	}

	public void SetAnimatorLaserState(LocationAnimationState state)
	{
		this.Animator.SetBool("SNAP_LASER", state.laserTransition);
		this.Animator.SetInteger("LASER_STATE", (int)state.laser);
	}

	public void OnClick()
	{
		if (ScreenManager.Instance != null)
		{
			UIScreen topScreen = ScreenManager.Instance.GetTopScreen();
			// Clicks are ignored while BentoLoadingScreen, BlackcombAddInfoAfterLoginScreen or
			// GenericPopupThree is the top screen. With no callback set, as after
			// ClearInteraction, nothing happens.
			if (topScreen is BentoLoadingScreen || topScreen is BlackcombAddInfoAfterLoginScreen || topScreen is GenericPopupThree)
			{
				return;
			}
		}
		if (this.OnClickAction != null)
		{
			this.OnClickAction(this.locatorNumber, base.transform);
		}
	}

	[SerializeField]
	private int locatorNumber;

	private Animator animator;

	[SerializeField]
	private Transform pointScaleTransform;

	private Action<int, Transform> OnClickAction;

	/// <summary>
	/// These values are cast to int for the STATE parameter, so declaration order fixes them:
	/// HIDDEN 0 up to FULL_COMPLETE 4. LocationManager subtracts one from a state to get the state
	/// below it.
	/// </summary>
	public enum State
	{
		HIDDEN,
		LOCKED,
		UNLOCKED,
		COMPLETE,
		FULL_COMPLETE
	}

	public enum LaserState
	{
		HIDDEN,
		UNLOCKED,
		NEXT
	}
}
