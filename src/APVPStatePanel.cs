/*
 * Shows a player's name, division and VP, and on VisualizeGain counts the VP label from the old
 * value to old plus delta over gainDuration seconds. Setup must run first, since it stores the old
 * VP and delta that the count and SkipToEnd read.
 */
using System.Collections;
using UnityEngine;

public class APVPStatePanel : MonoBehaviour
{
	[SerializeField] private UILabel nameLabel;
	[SerializeField] private UILabel vpLabel;
	[SerializeField] private UILabel deltaLabel;
	[SerializeField] private UILabel divisionLabel;
	[SerializeField] private UISprite divisionIcon;
	[SerializeField] private float gainDuration = 1f;

	private int oldVP;
	private int delta;

	public void Setup(string playerName, int oldVP, int delta, string divisionIconName, string divisionName)
	{
		this.oldVP = oldVP;
		this.delta = delta;
		if (nameLabel != null)
			nameLabel.text = playerName;
		if (divisionIcon != null)
			divisionIcon.spriteName = divisionIconName;
		if (divisionLabel != null)
			divisionLabel.text = divisionName;
		if (deltaLabel != null)
			deltaLabel.text = (delta >= 0 ? "+" : "") + delta;
		SetVP(oldVP);
	}

	public void VisualizeGain()
	{
		StartCoroutine(CountVP());
	}

	public void SkipToEnd()
	{
		StopAllCoroutines();
		SetVP(oldVP + delta);
	}

	private IEnumerator CountVP()
	{
		float elapsed = 0f;
		while (elapsed < gainDuration)
		{
			elapsed += Time.deltaTime;
			// For oldVP 100 and delta 20, halfway through the label reads 110; the clamp stops a
			// long last frame from overshooting.
			SetVP(oldVP + Mathf.RoundToInt(delta * Mathf.Clamp01(elapsed / gainDuration)));
			yield return null;
		}
		SetVP(oldVP + delta);
	}

	private void SetVP(int vp)
	{
		if (vpLabel != null)
			vpLabel.text = vp.ToString();
	}
}
