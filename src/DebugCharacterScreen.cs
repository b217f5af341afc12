/*
 * Declares a debug screen holding one tagged button and a handler bound to that tag.
 */
using UnityEngine;
using Lornetro;
using PathologicalGames;
using TalviNia;
using TalviNia.Tags;

public class DebugCharacterScreen : UIScreen 
{
	[RagTag("Player_1_SetType_Btn")]
	private UIButton playerOneSetTypeBtn;
	
	[RagTagButton("Player_1_SetType_Btn")]
	public void OnPlayerOneSetType()
	{
	}
}
