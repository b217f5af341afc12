// Stand-in for the game's server: what it keeps between its runs - the player's state, quest instances and team decks,
// linked identities, relations, invitations and gifts - in the file the host names (StateFile), read when it starts and written after each answer.
using System.Collections.Generic;
using System.IO;
using blackcomb.common.services.quest;
using blackcomb.common.services.teamdecks;
using online.common.services.accounts;
using online.common.services.gifting;
using online.common.services.invitation;
using online.common.services.relation;
using Lornetro;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace StandInServer
{
	public partial class GameServer
	{
		public string StateFile;

		private class Saved
		{
			public PlayerState Player;
			public List<BlackcombQuestDTO> Quests;
			public Dictionary<string, BlackcombTeamDeckDto[]> TeamDecks;
			public Dictionary<string, int> DefaultDecks;
			public List<ExternalAuthentication> Identities;
			public List<RelationDTO> Relations;
			public List<InvitationDTO> Invitations;
			public List<GiftInstanceDTO> Gifts;
			public long LastSocialId;
		}

		// The game data is the server's own, not the player's.
		private class StateContract : DefaultContractResolver
		{
			protected override JsonProperty CreateProperty(System.Reflection.MemberInfo member, MemberSerialization memberSerialization)
			{
				JsonProperty property = base.CreateProperty(member, memberSerialization);
				property.Ignored |= typeof(SimDataManager).IsAssignableFrom(property.PropertyType);
				return property;
			}
		}

		private static readonly JsonSerializerSettings StateSettings = new JsonSerializerSettings { ContractResolver = new StateContract(), ObjectCreationHandling = ObjectCreationHandling.Auto };

		private Saved State
		{
			get { return new Saved { Player = Player, Quests = Quests, TeamDecks = teamDecks, DefaultDecks = defaultDecks,
				Identities = identities, Relations = Relations, Invitations = Invitations, Gifts = Gifts, LastSocialId = lastSocialId }; }
		}

		private void LoadState()
		{
			if (StateFile != null && File.Exists(StateFile))
			{
				Saved saved = State;
				JsonConvert.PopulateObject(File.ReadAllText(StateFile), saved, StateSettings);
				lastSocialId = saved.LastSocialId;
			}
		}

		private void SaveState()
		{
			if (StateFile != null)
			{
				File.WriteAllText(StateFile, JsonConvert.SerializeObject(State, StateSettings));
			}
		}
	}
}
