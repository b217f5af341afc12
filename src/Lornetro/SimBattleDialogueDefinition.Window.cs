namespace Lornetro
{
	public partial class SimBattleDialogueDefinition
	{
		// Who speaks the line and where its window is shown.
		public SimBattleDialogueType dialogueType;
		public SimBattleDialogueWindow windowPosition;
	}
}
