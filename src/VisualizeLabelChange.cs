/*
 * Counts a label's number from a start value to start plus change over duration, or shows the end
 * value at once. Each Play stops any count still running first.
 */
using System.Collections;
using UnityEngine;

public class VisualizeLabelChange : MonoBehaviour
{
	[SerializeField] private UILabel label;
	[SerializeField] private float duration = 1f;

	public void Play(int startValue, int change, bool instant)
	{
		StopAllCoroutines();
		if (instant)
			SetValue(startValue + change);
		else
			StartCoroutine(Count(startValue, change));
	}

	private IEnumerator Count(int startValue, int change)
	{
		float elapsed = 0f;
		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
			// For example, with start 10, change 8, duration 1 and 0.25 seconds elapsed, the label
			// shows 12.
			SetValue(startValue + Mathf.RoundToInt(change * Mathf.Clamp01(elapsed / duration)));
			yield return null;
		}
		// This final set makes the count end exactly on the target, and with a duration of 0 it is
		// the only value shown.
		SetValue(startValue + change);
	}

	private void SetValue(int value)
	{
		if (label != null)
			label.text = value.ToString();
	}
}
