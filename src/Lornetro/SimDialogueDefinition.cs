using System;
using System.Collections.Generic;

namespace Lornetro
{
	[Serializable]
	public class SimDialogueDefinition 
	{
		public string speakerName;
		public string locText;
		public SimDialogueType dialogueType;
		
		// The original speakers position on VC screen (placement locator)
		public string speakerPosition;
		
		// The list of all speakers in this dialogue scene
		public string character1;
		public string character2;
		public string character3;
		public string character4;
		public string character5;
		
		public List<string> Characters
		{
			get
			{
				return new List<string> {character1, character2, character3, character4, character5};
			}
		}
	}
}
