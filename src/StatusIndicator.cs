/*
 * Fills a status icon and its label, either with a rounds count or with free text and an arrow
 * that is flipped vertically when the status is not positive.
 */
using UnityEngine;
using online.common.services.photon;

public class StatusIndicator : MonoBehaviour
{
	[SerializeField]
	private UILabel label = null;

	[SerializeField]
	private UISprite statusSprite = null;

	[SerializeField]
	private UISprite arrow = null;

	public void Configure(UIAtlas atlas, string spriteName, int roundsRemaining)
	{
		statusSprite.atlas = atlas;
		statusSprite.spriteName = spriteName;
		// Counts below 0 or above 1000, such as -1 or 5000, show the fixed string from
		// StopAllConnections instead of the number. Counts from 0 to 1000 are printed as they are.
		label.text = (roundsRemaining < 0 || roundsRemaining > 1000) ? AuthenticatePhotonClientResponse.StopAllConnections ("", 4031) : roundsRemaining.ToString();
	}

	public void Configure(string spriteName, string text, bool isPositive)
	{
		statusSprite.spriteName = spriteName;
		label.text = text;

		if(!isPositive) {
			arrow.flip = UIBasicSprite.Flip.Vertically;
		}else{
			arrow.flip = UIBasicSprite.Flip.Nothing;
		}
	}
}
