/*
 * Lays out one banded bar with a direction arrow for each entry in directions, spaced along the
 * input width by turning seconds into pixels, and sets the swipe hint. Each reported swipe is
 * marked on the bar that param[0] indexes, at score param[1], tilted by param[2] plus 90 degrees.
 */
using UnityEngine;
using Lornetro;

public class InteractionVisualSwipeDirectionalInterval : AbstractInteractionVisual {
	
	private InteractionVisualInputBlock[] inputBlocks;
	
	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionSwipeDirectionalInterval s = interaction as InteractionSwipeDirectionalInterval;
		
		// Seconds scale by width / inputTimeLength: width 200, inputTimeLength 4, block length 1
		// and delay 0.5 give length 50 and delay 25, so the blocks start at 0, 75 and 150.
		float visualLength = s.Data.inputBlockLength * width / s.Data.inputTimeLength;
		float visualDelay = s.Data.repetitionDelay * width / s.Data.inputTimeLength;
		inputBlocks = new InteractionVisualInputBlock[s.Data.directions.Count];
		for(int i = 0; i < s.Data.directions.Count; i++) {
			InteractionVisualInputBlock block = InstantiateInputBlock(visualisation.inputBlockAny, i * (visualLength + visualDelay), visualLength);
			block.SetupSwipeRapidDirectional(s.Data.scoreTier, (int)s.Data.directions[i]);
			inputBlocks[i] = block;
		}

		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_performm_swipe");	
		}
	}
	
	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		int index = (int)param[0];
		float score= param[1];
		float angle = param[2] + 90f;
		
		inputBlocks[index].SetMark(score, angle);
	}
}
