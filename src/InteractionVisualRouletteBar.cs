/*
 * Builds a vertical roulette from three percent ranges: the full 0 to 100 span, then the good
 * range and the perfect range from the score tier. It also sets the hold-bar hint and moves the
 * marker to each reported score in param[0].
 */
using UnityEngine;
using Lornetro;
using System.Collections.Generic;

public class InteractionVisualRouletteBar : AbstractInteractionVisual {
	
	private InteractionVisualInputBlockRoulette blockRoulette;
	
	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionRouletteBar r = interaction as InteractionRouletteBar;
		
		GameObject go = GameObject.Instantiate(visualisation.inputBlockRoulette);
		go.transform.parent = this.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3(0f, 10f, 0);
		blockRoulette = go.GetComponent<InteractionVisualInputBlockRoulette>();
		blockRoulette.Width = width;

		// Order matters: tierGOs[0] gets the full span, [1] the good range and [2] the perfect
		// range, and each Vector2 holds a start and an end percent.
		List<Vector2> rs = new List<Vector2>(3);
		rs.Add(new Vector2(0, 100));
		rs.Add(r.Data.scoreTier.good);
		rs.Add(r.Data.scoreTier.perfect);
		blockRoulette.SetupRouletteBar(rs);

		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_hold_bar");	
		}
	}
	
	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		float score = param[0];
		blockRoulette.SetMarker(score);
	}
}
