/*
 * Builds a vertical roulette from the interaction's weighted result tiers, sets the hold-direction
 * hint, and moves the roulette marker to each reported score in param[0].
 */
using UnityEngine;
using Lornetro;

public class InteractionVisualRoulette : AbstractInteractionVisual {

	private InteractionVisualInputBlockRoulette blockRoulette;

	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionRoulette r = interaction as InteractionRoulette;
		
		GameObject go = GameObject.Instantiate(visualisation.inputBlockRoulette);
		// Setting transform.parent keeps world scale and position, so the local scale and position
		// are reset afterwards to place the block 10 units above this object.
		go.transform.parent = this.transform;
		go.transform.localScale = Vector3.one;
		go.transform.localPosition = new Vector3(0f, 10f, 0);
		blockRoulette = go.GetComponent<InteractionVisualInputBlockRoulette>();
		blockRoulette.Width = width;
		blockRoulette.SetupRoulette(r.Data.scoreTier.results);

		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_hold_direction");	
		}
	}
	
	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		float score = param[0];
		blockRoulette.SetMarker(score);
	}
}
