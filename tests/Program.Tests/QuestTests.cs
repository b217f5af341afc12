using System;
using System.IO;
using blackcomb.client.services;
using blackcomb.common.services.quest;
using online.common;
using StandInServer;
using Xunit;

namespace Program.Tests
{
	public class QuestTests
	{
		// The shipped story quests; their objectives: turns used, 3 perfect hits, 1 special move.
		const int Cleared = 90000001;
		const int Played = 90000002;
		const int Untouched = 90000003;

		static BlackcombQuestClient Quests(StandInGame game)
		{
			game.Client.InventoryClient.SimDataManager = ServerData.Load();
			Assert.NotNull(StandInGame.Run(game.Client.HealthcheckClient.CheckServerHealth(ClientType.Android, "1", game.Server.Player.UserId)));
			BlackcombQuestClient quests = game.Client.QuestClient;
			quests.DeleteCacheEntriesFromDisk();
			return quests;
		}

		static BlackcombQuestDTO Instance(long id, int questDefId, int changeNumber)
		{
			long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalSeconds;
			return new BlackcombQuestDTO { id = id, questDefId = questDefId, questDefVersion = 1, changeNumber = changeNumber, playsCounter = 1, lastTimePlayed = now, firstTimePlayed = now };
		}

		// Job: the globe's world leads to its map; the server's saved progress (the first quest cleared, one objective met)
		// opens the second location, with the quests the data gives it, their stamina and objectives; the third location
		// and the difficulties past the world's last quest are still locked and say so.
		[Fact]
		public void GlobeWorldLeadsToItsLocationsAndTheirQuestsOpenOrLockedAsThePlayersProgressSays()
		{
			string data = StartRun.PlayerPastTheTutorial();
			File.WriteAllText(Path.Combine(data, "server.json"), "{\"Quests\":[{\"id\":1,\"questDefId\":" + Cleared + ",\"questDefVersion\":1,\"changeNumber\":1,\"playsCounter\":1,\"successCounter\":1,\"objective1Met\":true}]}");
			string log = StartRun.Play(data, "wait 4;tap claimBtn;wait 4;tap Ok_Btn;wait 3;tap world_1;wait 8;show;set Difficulty_Btn Medium;wait 1;show;tap Button;wait 1;" +
				"tap location_3;wait 2;show;tap Button;wait 1;tap location_2;wait 3;show");
			StartRun.Shows(log, "[show] stack: WorldScreen", "label Location_Label: The Meadow", "label Progress_Label: 1 / 12",
				"label TitleLabel: Difficulty locked", "[show] stack: WorldScreen > GenericPopupOne", "label TitleLabel: Location locked",
				"[show] stack: QuestScreen", "label Name_Lbl: Mushroom Hollow", "label Stamina_Lbl: 4", "button Enter_Btn\n", "Win within 15 turns");
		}

		[Fact]
		public void QuestProgressComesFromTheServerAndLaterStartsAddOnlyWhatChanged()
		{
			using (StandInGame game = new StandInGame())
			{
				BlackcombQuestDTO cleared = Instance(1, Cleared, 1);
				cleared.successCounter = 1;
				cleared.objective1Met = true;
				cleared.objective2Counter = 3;
				game.Server.Quests.Add(cleared);
				BlackcombQuestClient quests = Quests(game);

				Assert.NotNull(StandInGame.Run(quests.StartSystem()));
				Assert.True(quests.IsCleared(Cleared));
				Assert.False(quests.IsCleared(Played));
				bool first, second, third;
				quests.GetObjectives(Cleared, out first, out second, out third);
				Assert.True(first && second);
				Assert.False(third);
				Assert.False(quests.IsComplete(new[] { Cleared }));
				Assert.Equal(1, quests.SkullCount());

				BlackcombQuestDTO played = Instance(2, Played, 2);
				played.playsCounter = 3;
				game.Server.Quests.Add(played);
				cleared.objective3Counter = 1;
				cleared.changeNumber = 3;
				Assert.Equal(2, StandInGame.Run(quests.StartSystem()).questInstances.Length);
				quests.InvalidateCachedSkullCount();

				Assert.Equal(3, quests.NumberOfPlays(Played));
				Assert.False(quests.IsCleared(Played));
				Assert.True(quests.IsComplete(new[] { Cleared }));
				Assert.Equal(new[] { 1, 3, 0 }, Array.ConvertAll(new[] { Cleared, Played, Untouched }, id => quests.GetQuestProgress(id).NumberOfPlays));
				Assert.Empty(StandInGame.Run(quests.StartSystem()).questInstances);
				Assert.Equal(2, quests.QuestIntances.Length);
			}
		}
	}
}
