using UnityEngine;
using Lornetro;
using Blackcomb.Tutorials;
using PathologicalGames;
using TalviNia;
using TalviNia.Tags;
using Blackcomb.Replay;

public class DebugCharacterScreen : UIScreen 
{
	[RagTag("Player_1_SetType_Btn")]
	private UIButton playerOneSetTypeBtn;
	
	[RagTagButton("Player_1_SetType_Btn")]
	public void OnPlayerOneSetType()
	{
	}
}
