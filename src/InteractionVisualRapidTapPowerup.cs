/*
 * Shows a single full-width bar with the OK, good and perfect bands and a score fill, sets the
 * tap-any-time hint, and grows the fill to each reported score, where param[0] is a percent of the
 * bar.
 */
using UnityEngine;
using Lornetro;

public class InteractionVisualRapidTapPowerup : AbstractInteractionVisual {

	private InteractionVisualInputBlock inputBlock;

	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionRapidTapPowerup r = interaction as InteractionRapidTapPowerup;
		inputBlock = InstantiateInputBlock(visualisation.inputBlockAny, 0f, width);
		inputBlock.SetupRapidTapPowerup(r.Data.scoreTier);

		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_tap_any_time");	
		}
	}

	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		float score = param[0];
		inputBlock.SetScore(score);
	}
}
