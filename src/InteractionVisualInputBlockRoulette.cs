/*
 * Draws a vertical stack of tier textures and a marker on a 100-unit scale that grows downward
 * from the block origin. SetupRoulette sizes tiers by relative weight and SetupRouletteBar by
 * explicit percent ranges; both hide leftover textures. The tier list must not be longer than
 * tierGOs.
 */
using UnityEngine;
using System.Collections.Generic;

public class InteractionVisualInputBlockRoulette : MonoBehaviour {
	public UITexture[] tierGOs;
	public GameObject markerGO;
	private int height = 100;

	public void SetupRoulette(List<int> tiers) {
		float total = 0;
		int i;
		for(i = 0; i < tiers.Count; i++) total += tiers[i];

		int count = 0;
		// Tiers are cumulative weights: tiers [1, 3] give total 4, so tier 0 spans 0 to 25 and
		// tier 1 spans 25 to 100.
		for(i = 0; i < tiers.Count; i++) {
			float a = ((float)count)/ total * height;
			count  +=tiers[i];
			float b = ((float)count)/ total * height;
			PlaceScoreTierVertical(tierGOs[i], a, b);
		}

		for(;i < tierGOs.Length; i++) {
			tierGOs[i].gameObject.SetActive(false);
		}
	}


	public void SetupRouletteBar(List<Vector2> tiers) {
		int i;
		for(i = 0;i < tiers.Count; i++) {
			float a = tiers[i].x / 100f * height;
			float b = tiers[i].y / 100f * height;
			PlaceScoreTierVertical(tierGOs[i], a, b);
		}

		for(;i < tierGOs.Length; i++) {
			tierGOs[i].gameObject.SetActive(false);
		}
	}

	private void PlaceScoreTierVertical(UITexture tier, float start, float end) {
		Vector3 pos = new Vector3(0f, -start, 0f);
		tier.transform.localPosition = pos;
		tier.width = (int)Width;
		tier.height = (int)(end - start);
	}

	/// <summary>
	/// The marker value is a percent; with height 100, a value of 40 puts it at y -40.
	/// </summary>
	public void SetMarker(float marker) {
		markerGO.transform.localPosition = new Vector3(0, -marker * height * 0.01f, 0);
	}

	#region Properties
	public float Width { get; set; }
	#endregion
}
