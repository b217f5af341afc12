using System.Collections.Generic;
using blackcomb.common.services.players;
using blackcomb.common.services.quest;
using blackcomb.common.services.tutorial;
using online.common;
using online.common.services.itemtx;

namespace blackcomb.common.services.match
{
	/// <summary>
	/// Start quest service request
	/// </summary>
	[RhAuthenticated]
	[RhRoute("/blackcombMatchStart", "POST")]
	public class BlackcombMatchStartRequest
	{
		/// <summary>
		/// Id of the quest being started
		/// </summary>
		public long questId { get; set; }

        public BlackcombPartyDTO party { get; set; }

		/// <summary>
		/// Request to update the team decks
		/// </summary>
		public services.teamdecks.BlackcombUpdateTeamDecksRequest updateTeamDeckReq{ get; set; }

		/// <summary>
		/// Tutorial request 
		/// </summary>
		public BlackcombTutorialDTO tutorialDTO { get; set; }

		public RentalTrooperDTO[] troopers { get; set; }
		public Dictionary<string,string> trooperMetas{ get; set; }
	}
}
