/*
 * Shows one full-width bar with no tier bands and an arrow for the interaction's direction, and
 * sets the hold-direction hint. For each reported input it adds a marker at param[0] percent,
 * tilted by the reported angle param[1] plus 90 degrees.
 */
using UnityEngine;
using Lornetro;

public class InteractionVisualSwipeRapidSuccessive : AbstractInteractionVisual {
	
	private InteractionVisualInputBlock inputBlock;
	
	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionSwipeRapidSuccessive r = interaction as InteractionSwipeRapidSuccessive;
		
		inputBlock = InstantiateInputBlock(visualisation.inputBlockAny, 0f, width);
		inputBlock.SetupSwipeRapidSuccessive((int)r.Data.direction);
		
		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_hold_direction");	
		}
	}
	
	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		float score = param[0];
		float angle = param[1] + 90f;
		inputBlock.SetMark(score, angle);
	}
}
