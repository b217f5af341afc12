using UnityEngine;
using TalviNia.Tags;
/// <summary>
/// Pvp streak details view.
/// </summary>
public class PvpStreakDetailsView : MonoBehaviour
{
    [RagTag("WinCount_Label")]						// adds ragtags for debugging
	private UILabel winCountLabel;					// win count label
    [RagTag("Bonus_Label")]							// adds ragtags for debugging
	private UILabel bonusLabel;						// bonus label

    /// <summary>
    /// Configure the pvp streak details views.
    /// </summary>
	/// <param name="winCount">Win count.</param>
	/// <param name="bonus">Bonus.</param>
	public void Configure(string winCount, string bonus)
	{
		winCountLabel.text = winCount;
		bonusLabel.text = bonus;
	}
}
