/*
 * Shows a character's view, stats and level in a panel that Configure opens and the close button
 * handler hides.
 */
using TalviNia.Tags;
using UnityEngine;

public class CharacterInfoPanel : MonoBehaviour
{
	[RagTag("CharacterView")]
	CharacterView characterView;

	[RagTag("CharacterStats")]
	CharacterStatsPanel characterStats;

	[RagTag("Level_Label")]
	UILabel levelLabel;

	public void Configure( PlayerCharacterViewModel characterViewModel )
	{
		gameObject.SetActive( true );

		characterView.Configure( characterViewModel );
		characterStats.Configure( characterViewModel );

		// Shows progress as current over maximum, so level 3 of 10 reads "3/10".
		levelLabel.text = string.Format( "{0}/{1}", characterViewModel.Level, characterViewModel.MaxLevel );
	}

	[RagTagButton("Close_Btn")]
	public void Close()
	{
		gameObject.SetActive( false );
	}
}
