/*
 * Lays out repetitionCount banded bars along the input width, each one offset by the block length
 * plus the repetition delay, both turned from seconds into pixels at width / inputTimeLength. It
 * sets the tap-twice hint and adds a marker on the bar that param[0] indexes, at score param[1].
 */
using UnityEngine;
using Lornetro;

public class InteractionVisualTapSuccessiveFixed : AbstractInteractionVisual {
	
	private InteractionVisualInputBlock[] inputBlocks;
	
	public override void Create(InteractionVisualisation visualisation, AbstractInteraction interaction, float width) {
		InteractionTapSuccessiveFixed t = interaction as InteractionTapSuccessiveFixed;

		float visualLength = t.Data.inputBlockLength * width / t.Data.inputTimeLength;
		float visualDelay = t.Data.repetitionDelay * width / t.Data.inputTimeLength;
		inputBlocks = new InteractionVisualInputBlock[t.Data.repetitionCount];
		for(int i = 0; i < t.Data.repetitionCount; i++) {
			InteractionVisualInputBlock block = InstantiateInputBlock(visualisation.inputBlockAny, i * (visualLength + visualDelay), visualLength);
			block.SetupTapSingle(t.Data.scoreTier);
			inputBlocks[i] = block;
		}

		if(visualisation.interactionInstruction != null) {
			visualisation.interactionInstruction.GetComponent<UILabel>().text = LocaManager.GetText("pt_interaction_hint_tap_twice");	
		}
	}
	
	public override void OnInteractionInput(InteractionVisualisation visualisation, InteractionResultType resultType, float[] param) {
		// param[0] arrives as a float and is truncated to a block index, which must be below
		// repetitionCount.
		int index = (int)param[0];
		float score = param[1];
		inputBlocks[index].SetMark(score);
	}
}
