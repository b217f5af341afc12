/*
 * Shows one objective message on a pooled UI object and hides it when it is done. Configure fills
 * the label. The object's active flag is the shared state: IsDisplaying reads it, and every
 * finishing path ends in Complete, which clears it. Tween callbacks chain the in-tween into the
 * out-tween. With neither tween assigned, OnEnable gives Complete and displayDuration to a
 * coroutine instead.
 */
using UnityEngine;
using Lornetro;
using online.common.services.photon;

public class ObjectiveNotification : MonoBehaviour
{
	public float displayDuration;
	[SerializeField] private CompoundTween tweenIn = null;
	[SerializeField] private CompoundTween tweenOut = null;
	[SerializeField] private UILabel objectiveLabel = null;

	public bool IsDisplaying {
		get { return gameObject.activeSelf; }
	}

	void OnEnable()
	{
		if (tweenIn == null && tweenOut == null)
		{
			StartCoroutine(Coroutines.WaitForCondition(() => { return gameObject.activeSelf; }, Complete, displayDuration));
		}
	}

	public void Configure(SimObjectiveType objectiveType, int objectiveValue)
	{
		objectiveLabel.text = TalviNia.LocManager.Instance.GetSubstitutedLocString (objectiveType.ToString (), new string[]{ AuthenticatePhotonClientResponse.StopAllConnections ("", 18206) }, new object[]{ objectiveValue.ToString() });
	}

	/// <summary>
	/// Runs when the in-tween ends. Without an out-tween the notification finishes at once.
	/// </summary>
	public void TweenInFinished()
	{
		if (tweenOut != null)
		{
			tweenOut.ResetToBeginning();
			tweenOut.PlayForward();
		}
		else
		{
			Complete();
		}
	}

	public void TweenOutFinished()
	{
		Complete();
	}

	private void Complete()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Rewinds both tweens, returns the object to the origin and hides it, so the next spawn of
	/// this instance starts from the beginning.
	/// </summary>
	public void Reset()
	{
		transform.position = Vector3.zero;
		if (tweenIn != null)
		{
			tweenIn.ResetToBeginning();
		}
		if (tweenOut != null)
		{
			tweenOut.ResetToBeginning();
		}
		gameObject.SetActive(false);
	}
}
