/*
 * Adds a quest definition field to the retry screen overlay's model.
 */
using Lornetro;

public partial class BattleRetryScreenOverlayModel {
	public SimQuestDefinition simQuestDef;
}
