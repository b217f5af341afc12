/*
 * Shows a bare full-width bar with no bands, fill or arrow, sets the hold-on-target hint, and for
 * each reported input drops a marker at param[0] percent along the bar, so markers pile up with
 * one per input.
 */
using UnityEngine;
using Lornetro;

public class InteractionVisualRapidTapSuccessive : AbstractInteractionVisual {
	
	private InteractionVisualInputBlock inputBlock;
	
	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionRapidTapSuccessive r = interaction as InteractionRapidTapSuccessive;
		
		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_hold_on_target");	
		}

		inputBlock = InstantiateInputBlock(visualisation.inputBlockAny, 0f, width);
		inputBlock.SetupRapidTapSuccessive();
	}
	
	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		float score = param[0];
		inputBlock.SetMark(score);
	}
}
