// Stand-in for the game's server: what it keeps between its runs - the player's state, quest instances and team decks,
// linked identities, relations, invitations and gifts, for the account in play and each other account - in the file the
// host names (StateFile), read when it starts and written after each answer.
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

		// An account; new, it has no user yet.
		private class Saved
		{
			public PlayerState Player = new PlayerState();
			public List<BlackcombQuestDTO> Quests = new List<BlackcombQuestDTO>();
			public Dictionary<string, BlackcombTeamDeckDto[]> TeamDecks = new Dictionary<string, BlackcombTeamDeckDto[]>();
			public Dictionary<string, int> DefaultDecks = new Dictionary<string, int>();
			public List<ExternalAuthentication> Identities = new List<ExternalAuthentication>();
			public List<RelationDTO> Relations = new List<RelationDTO>();
			public List<InvitationDTO> Invitations = new List<InvitationDTO>();
			public List<GiftInstanceDTO> Gifts = new List<GiftInstanceDTO>();
			public long LastSocialId;
			public List<Saved> Accounts;
		}

		// The accounts not in play; the game plays one at a time, the one it last made or logged in to.
		private readonly List<Saved> accounts = new List<Saved>();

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

		// The account in play first, then the others.
		private IEnumerable<Saved> Accounts
		{
			get { return new[] { State }.Concat(accounts); }
		}

		// Puts the account in play with the others and plays the one given.
		private void Play(Saved account)
		{
			if (account.Player == Player)
			{
				return;
			}
			accounts.Remove(account);
			accounts.Add(State);
			account.Player.Data = Data;
			Player = account.Player;
			Quests = account.Quests;
			teamDecks = account.TeamDecks;
			defaultDecks = account.DefaultDecks;
			identities = account.Identities;
			Relations = account.Relations;
			Invitations = account.Invitations;
			Gifts = account.Gifts;
		}

		private void LoadState()
		{
			if (StateFile != null && File.Exists(StateFile))
			{
				Saved saved = State;
				saved.Accounts = accounts;
				JsonConvert.PopulateObject(File.ReadAllText(StateFile), saved, StateSettings);
				lastSocialId = saved.LastSocialId;
			}
		}

		private void SaveState()
		{
			if (StateFile != null)
			{
				Saved saved = State;
				saved.Accounts = accounts;
				File.WriteAllText(StateFile, JsonConvert.SerializeObject(saved, StateSettings));
			}
		}
	}
}
