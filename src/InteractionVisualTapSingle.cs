/*
 * Shows one full-width bar with OK, good and perfect bands but no fill or arrow, and sets the
 * target hint. For each reported input it adds a marker at score param[0] and shows the time label
 * formatted with param[1].
 */
using UnityEngine;
using Lornetro;

public class InteractionVisualTapSingle : AbstractInteractionVisual {
	
	private InteractionVisualInputBlock inputBlock;
	
	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionTapSingle t = interaction as InteractionTapSingle;
		inputBlock = InstantiateInputBlock(visualisation.inputBlockAny, 0f, width);
		inputBlock.SetupTapSingle(t.Data.scoreTier);
		
		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_target_sprite");	
		}
	}
	
	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		float score = param[0];
		float time = param[1];
		inputBlock.SetMark(score);
		inputBlock.SetTimeMark(time);
	}
}
