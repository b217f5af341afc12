/*
 * Turns a party record into a flat list of character view models, built from each character's
 * definition id and level.
 */
using blackcomb.common.services.players;
using System.Collections.Generic;
public class PvpTeamViewModel
{
	private List<CharacterViewModel> assignedCharacters = new List<CharacterViewModel>();
	public List<CharacterViewModel> AssignedCharacters {
		get {
			return this.assignedCharacters;
		}
	}
	public PvpTeamViewModel()
	{
	}
	public void Initialize()
	{
	}
	/// <summary>
	/// Eddies are added before allies and null slots are skipped. The list is never cleared, so a
	/// second call appends to the first.
	/// </summary>
	public void Initialize(PlayerPartyRecord party)
	{
		foreach (EddieBattleCharacter current in party.assignedEddies) {
			if (current != null) {
				CharacterViewModel item = new CharacterViewModel(current.characterDefId, (int)current.level);
				this.assignedCharacters.Add(item);
			}
		}
		foreach (BattleCharacter current2 in party.assignedAllies) {
			if (current2 != null) {
				CharacterViewModel item2 = new CharacterViewModel(current2.characterDefId, (int)current2.level);
				this.assignedCharacters.Add(item2);
			}
		}
	}
}
