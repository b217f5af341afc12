using System;

namespace Lornetro
{
	// One line of the dialogue shown on a world or space map screen, read from the definition's dialogue script.
	[Serializable]
	public class SimFrontEndDialogueDefinition
	{
		public string character;
		public string locText;
		public string position;
	}
}
