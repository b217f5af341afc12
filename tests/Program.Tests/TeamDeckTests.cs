using System.Collections.Generic;
using blackcomb.common.services.teamdecks;
using Xunit;

namespace Program.Tests
{
	public class TeamDeckTests
	{
		static TeamDecksManager Loaded(string mode)
		{
			Singleton<TeamDecksManager>.Destroy();
			TeamDecksManager decks = Singleton<TeamDecksManager>.Instance;
			decks.UpdateTeamDecks(new BlackcombGetTeamDecksResponse
			{
				defaultTabsByGameplayMode = new Dictionary<string, int> { { mode, 0 } },
				teamDecksByGameplayMode = new Dictionary<string, BlackcombTeamDeckDto[]>
				{
					{ mode, new[] { new BlackcombTeamDeckDto(new long[] { 1 }), new BlackcombTeamDeckDto(), new BlackcombTeamDeckDto() } }
				}
			});
			return decks;
		}

		[Fact]
		public void EditedDeckAndDefaultTabAreSavedOnTheServerAndComeBack()
		{
			using (StandInGame game = new StandInGame())
			{
				game.Server.Player.Items.Add(new long[] { 2, 1, 1 });
				game.Server.Player.Items.Add(new long[] { 3, 1, 1 });
				TeamDecksManager decks = Loaded(Singleton<TeamDecksManager>.Instance.GetGameplayModeFrom(null));
				string mode = decks.GetGameplayModeFrom(null);
				int requests = game.Server.Requests.Count;

				decks.SaveUpdatedTeamDecks(null);
				decks.UpdateLocalCachedTeamDeck(mode, 1, new long[] { 1, 2, 0, 3 });
				decks.UpdateLocalCachedDefaultTeamDeckTab(mode, 1);
				BlackcombTeamDeckDto[] local = decks.GetTeamDecks(mode);
				decks.SaveUpdatedTeamDecks(null);
				StandInGame.RunUntil(() => decks.GetTeamDecks(mode) != local);

				Assert.Equal(requests + 1, game.Server.Requests.Count);
				Assert.Equal(1, decks.GetDefaultTeamDeckTab(mode));
				Assert.Equal("1,2,0,3,0,0", decks.GetTeamDeck(mode).ToString());
				Assert.Equal("1,0,0,0,0,0", decks.GetTeamDecks(mode)[0].ToString());
			}
		}

		[Fact]
		public void DeckWithACharacterThePlayerLacksIsRefusedAndTheSavedOneKept()
		{
			using (StandInGame game = new StandInGame())
			{
				TeamDecksManager decks = Loaded(Singleton<TeamDecksManager>.Instance.GetGameplayModeFrom(null));
				string mode = decks.GetGameplayModeFrom(null);
				decks.UpdateLocalCachedTeamDeck(mode, 0, new long[] { 1, 0, 0, 0, 0, 0 });
				decks.UpdateLocalCachedDefaultTeamDeckTab(mode, 2);
				BlackcombTeamDeckDto[] local = decks.GetTeamDecks(mode);
				decks.SaveUpdatedTeamDecks(null);
				StandInGame.RunUntil(() => decks.GetTeamDecks(mode) != local);

				decks.UpdateLocalCachedTeamDeck(mode, 0, new long[] { 1, 99 });
				local = decks.GetTeamDecks(mode);
				decks.SaveUpdatedTeamDecks(null);
				StandInGame.RunUntil(() => decks.GetTeamDecks(mode) != local);

				Assert.Equal("1,0,0,0,0,0", decks.GetTeamDecks(mode)[0].ToString());
				Assert.Equal(2, decks.GetDefaultTeamDeckTab(mode));
			}
		}
	}
}
