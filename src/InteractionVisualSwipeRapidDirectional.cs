/*
 * Shows one full-width bar with OK, good and perfect bands, a score fill and an arrow for the
 * interaction's direction, where a direction of -1 hides the arrow. It sets the swipe-mark hint
 * and grows the fill to each reported score in param[0].
 */
using UnityEngine;
using Lornetro;

public class InteractionVisualSwipeRapidDirectional : AbstractInteractionVisual {
	
	private InteractionVisualInputBlock inputBlock;
	
	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionSwipeRapidDirectional r = interaction as InteractionSwipeRapidDirectional;
		inputBlock = InstantiateInputBlock(visualisation.inputBlockAny, 0f, width);
		inputBlock.SetupSwipeRapidDirectional(r.Data.scoreTier, (int)r.Data.direction);

		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_swipe_mark");	
		}
	}
	
	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		float score = param[0];
		inputBlock.SetScore(score);
	}
}
