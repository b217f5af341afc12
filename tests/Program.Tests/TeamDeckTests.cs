/*
 * Tests for saving team decks and checking battle eligibility. The first test drives the whole
 * game with scripted taps against saved player data and reads the log. The next two seed
 * TeamDecksManager, edit its local cache, save, and wait until the server's answer replaces the
 * local arrays. The last checks PVETeamSelectionModel against the quest's stamina cost and the
 * player's stamina.
 */
using System.Collections.Generic;
using blackcomb.client.services;
using blackcomb.common.services;
using blackcomb.common.services.quest;
using Lornetro;
using online.client.cache;
using online.common;
using online.common.services.itemtx;
using blackcomb.common.services.teamdecks;
using Xunit;

namespace Program.Tests
{
	public class TeamDeckTests
	{
		// A quest's team selection shows the player's team deck, the party cost and the quest's stamina; the team the
		// player chooses is saved on the server, comes back after a restart on the same data and starts the match.
		[Fact]
		public void TeamChosenForAQuestIsSavedComesBackAfterARestartAndStartsTheMatch()
		{
			string data = StartRun.PlayerPastTheTutorial();
			// Script shared by both runs, so each one reaches the same team selection screen.
			const string ToTeam = "wait 4;tap claimBtn;wait 4;tap Ok_Btn;wait 3;tap world_1;wait 8;tap location_1;wait 3;tap Enter_Btn;wait 3;";
			string log = StartRun.Play(data, ToTeam + "show;tap TeamSlot4;tap Turtle;wait 1;show;tap Back_Btn;wait 2");
			StartRun.Shows(log, "[show] stack: TeamSelectionScreen", "label PlayerPartyCost_Value: 7/8", "label Label: Hero", "label Label: Rabbit", "label Label: Fox",
				"label Name_Label: Mushroom", "label StaminaCost_Label: 3", "label Label: Turtle", "POST /blackcomb-backend-service/blackcombUpdateTeamDecks");

			// A second Play on the same data acts as the restart: Turtle shows up again only if
			// the server kept the saved team.
			log = StartRun.Play(data, ToTeam + "show;tap Battle_Btn;wait 3");
			StartRun.Shows(log, "label Label: Hero", "label Label: Rabbit", "label Label: Turtle", "button Battle_Btn",
				"POST /blackcomb-backend-service/blackcombMatchStart", "(3000): quantity 27");
		}

		static TeamDecksManager Loaded(string mode)
		{
			// The singleton is destroyed first so decks from an earlier test can't leak in. Each
			// test then starts with default tab 0 and three decks, the first holding only 1.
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
				TeamDecksManager decks = Loaded(Singleton<TeamDecksManager>.Instance.GetGameplayModeFrom(null));
				string mode = decks.GetGameplayModeFrom(null);
				// Snapshot of the request count, so only requests sent by the saves below are
				// counted.
				int requests = game.Server.Requests.Count;

				// This save comes before any edit. The assertion below expects a single request
				// for both saves, so saving unedited decks sends nothing.
				decks.SaveUpdatedTeamDecks(null);
				// Four entries are given, yet ToString shows six, padded with zeros:
				// "1,2,0,3,0,0".
				decks.UpdateLocalCachedTeamDeck(mode, 1, new long[] { 1, 2, 0, 3 });
				decks.UpdateLocalCachedDefaultTeamDeckTab(mode, 1);
				BlackcombTeamDeckDto[] local = decks.GetTeamDecks(mode);
				decks.SaveUpdatedTeamDecks(null);
				// Reference inequality is the signal: the array is replaced once the server's
				// response is applied.
				StandInGame.RunUntil(() => decks.GetTeamDecks(mode) != local);

				Assert.Equal(requests + 1, game.Server.Requests.Count);
				Assert.Equal(1, decks.GetDefaultTeamDeckTab(mode));
				// With no tab given, GetTeamDeck returns the deck at the default tab, here 1.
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
				// The first save stores deck 0 as 1,0,0,0,0,0 with default tab 2, the baseline the
				// refused save must leave intact.
				StandInGame.RunUntil(() => decks.GetTeamDecks(mode) != local);

				// 99 is a character the player doesn't own; after the server refuses it, both deck
				// 0 and tab 2 stay as saved.
				decks.UpdateLocalCachedTeamDeck(mode, 0, new long[] { 1, 99 });
				local = decks.GetTeamDecks(mode);
				decks.SaveUpdatedTeamDecks(null);
				StandInGame.RunUntil(() => decks.GetTeamDecks(mode) != local);

				Assert.Equal("1,0,0,0,0,0", decks.GetTeamDecks(mode)[0].ToString());
				Assert.Equal(2, decks.GetDefaultTeamDeckTab(mode));
			}
		}

		[Fact]
		public void PveTeamCanBattleOnlyWithinItsPartyCostAndTheQuestsStamina()
		{
			using (StandInGame game = new StandInGame())
			{
				SimDataManager data = new SimDataManager();
				SimQuestDefinition cheap = new SimQuestDefinition { id = SimDataDefinition.questBaseValue + 1, name = "cheap", DataManager = data, playBattleCost = 6, numberofplays = -1 };
				SimQuestDefinition dear = new SimQuestDefinition { id = SimDataDefinition.questBaseValue + 2, name = "dear", DataManager = data, playBattleCost = 9, numberofplays = -1 };
				data.UpdateData(cheap);
				data.UpdateData(dear);
				game.Client.InventoryClient.SimDataManager = data;
				// 8 stamina sits between the cheap quest's cost of 6 and the dear quest's cost of
				// 9.
				game.Server.Player.Items.Find(i => i.itemDef_id == ItemDefId.LootCurrency_Stamina).quantity = 8;
				// The client is started, its item data cached, health checked, and the quest
				// system started in this order before the model is built.
				BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
				game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
				Assert.NotNull(StandInGame.Run(game.Client.HealthcheckClient.CheckServerHealth(ClientType.Android, "1", game.Server.Player.UserId)));
				game.Client.QuestClient.DeleteCacheEntriesFromDisk();
				Assert.NotNull(StandInGame.Run(game.Client.QuestClient.StartSystem()));

				PVETeamSelectionModel model = new PVETeamSelectionModel(cheap);
				Assert.True(model.CanBattle(4, 4));
				// The same quest fails once the first argument rises from 4 to 5, above the
				// second.
				Assert.False(model.CanBattle(5, 4));
				Assert.False(model.IsLockedSecret());
				// The dear quest fails with the arguments that passed for the cheap one, since its
				// 9 exceeds the player's 8 stamina.
				Assert.False(new PVETeamSelectionModel(dear).CanBattle(4, 4));
			}
		}
	}
}
