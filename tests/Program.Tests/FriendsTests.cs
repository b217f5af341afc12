/*
 * Drives friends, invitations, gifts and chat through StandInGame. LogInAndStart resets the social
 * singletons and logs in with credentials stored in PlayerPrefs. It then runs the start call and
 * passes the response to BlackcombLoginFlow.StartSocial; calling it a second time acts as a
 * restart that picks up changes made on the server in between. Other users' actions are made with
 * server methods (Answer, Invite, Gift), and tests wait with StandInGame.RunUntil for the client
 * managers to reflect them. The first test instead scripts taps with StartRun and checks the
 * printed screen log.
 */
using System.Collections.Generic;
using System.Linq;
using blackcomb.client.services;
using blackcomb.common.services;
using blackcomb.common.services.inventory;
using online.client.cache;
using online.common.services.gifting;
using online.common.services.invitation;
using StandInServer;
using TalviNia.Gifting;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
	// Friends, invitations, gifts and chat: the player logs in and starts against the server stand-in, and the login
	// flow hands the start's friends, invitations and gifts on to the game's managers; the other players act on the
	// server as from their own devices, or chat through a chat client made as the game makes its own.
	public class FriendsTests
	{
		/// <summary>
		/// The statics are reset before each login so the managers are rebuilt from this start
		/// response and not from state left by an earlier login in the same test.
		/// </summary>
		static void LogInAndStart(StandInGame game)
		{
			RelationManager.ResetStaticVariables();
			InvitationManager.ResetStaticVariables();
			BlackcombSocialFriendsManager.ResetStaticVariables();
			BlackcombLoginFlow.ResetStaticVariables();
			// The device keeps the server's player's account, as after its first login.
			PlayerPrefs.SetString("GameAccountManager.userId", game.Server.Player.UserId);
			PlayerPrefs.SetString("GameAccountManager.accountSecret", game.Server.Player.AccountSecret);
			bool loggedIn = false;
			// The failure callback ignores its code, so a failed login only shows up as RunUntil
			// waiting on loggedIn.
			game.Manager.Login((userId, created) => loggedIn = true, code => { });
			StandInGame.RunUntil(() => loggedIn);
			BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
			game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
			game.Client.PlayerClient.Update(start.player);
			// StartSocial is given the whole start response, from which the friends, invitations
			// and gifts reach the managers.
			Singleton<BlackcombLoginFlow>.Instance.StartSocial(start);
		}

		// From the start, a player back after the first tutorial finds a user and invites them, and another user invites
		// the player, as from their devices; after a restart the player accepts, and the friends list shows both troopers.
		[Fact]
		public void FromTheStartTheFriendsListAnswersInvitationsAndShowsTheServersTroopersAfterARestart()
		{
			string data = StartRun.PlayerPastTheTutorial();
			// The script is a ';'-separated list of steps; "as <id> …" steps act as that other
			// user on the server.
			string log = StartRun.Play(data, "wait 4;tap claimBtn;wait 4;tap Ok_Btn;wait 3;tap Friends_Btn;wait 2;show;tap Search_Btn;type SearchInput Raven;wait 2;tap AddTrooper_Btn;wait 2;as 2001 accept;as 2003 invite");
			StartRun.Shows(log, "[show] stack: BlackcombFriendsListScreen", "button Add_Btn", "toggle FindTroopers_Btn: off", "2001 accepts the player's invitation\n", "2003 invites the player");
			string troopersTab = log.Substring(log.IndexOf("[show] stack: BlackcombFriendsListScreen"));
			// Within the friends list shown before Search_Btn is tapped, no AddTrooper_Btn
			// appears: the add button shows up only in search results.
			Assert.DoesNotContain("AddTrooper_Btn", troopersTab.Substring(0, troopersTab.IndexOf("> tap Search_Btn")));
			// Playing the same saved data again is the restart; the accept taps the request
			// received in the first run.
			log = StartRun.Play(data, "wait 4;tap Friends_Btn;wait 2;tap FindTroopers_Btn;wait 1;show;tap AcceptRequest_Btn;wait 2;tap MyTroopers_Btn;wait 1;show");
			StartRun.Shows(log, "button AcceptRequest_Btn\n  button Inspect\n  label nameLabel: Ember", "> tap MyTroopers_Btn", "label nameLabel: Raven", "label nameLabel: Ember", "toggle MyTroopers_Btn: on", "toggle FindTroopers_Btn: off");
		}

		[Fact]
		public void InvitationsAnsweredOnBothSidesMakeTroopersAndTheFriendsListRecommendsFindsInspectsAndLetsATrooperGo()
		{
			using (StandInGame game = new StandInGame())
			{
				GameLoader.DataManager = game.Server.Data;
				LogInAndStart(game);
				BlackcombSocialFriendsManager friends = Singleton<BlackcombSocialFriendsManager>.Instance;
				friends.SendTrooperInvitation("2001");
				StandInGame.RunUntil(() => friends.IsInviteSent("2001"));
				// The server records 2001 accepting the invitation just sent, and 2002 inviting
				// the player; the second LogInAndStart makes the client see both.
				game.Server.Answer(2001, InvitationStatus.Accepted);
				game.Server.Invite(2002, 3);

				LogInAndStart(game);
				friends = Singleton<BlackcombSocialFriendsManager>.Instance;
				Assert.True(friends.IsTrooper("2001"));
				friends.AcceptInvitation("2002");
				StandInGame.RunUntil(() => friends.IsTrooper("2002"));
				Assert.False(friends.IsInviteReceived("2002"));
				friends.RemoveTrooper(2001);
				StandInGame.RunUntil(() => !friends.IsTrooper("2001"));
				// Removing a trooper increments the player's trooperDeletes once, and the server's
				// only remaining relation is with 2002.
				Assert.Equal(1, game.Client.PlayerClient.Player.trooperDeletes);
				Assert.Equal("2002", game.Server.Relations.Single().dest_user.id);

				// Recommended: the users who played lately, are no troopers and are within the level limit of the player's level.
				friends.RecommendFriendsFromLeaderboard();
				StandInGame.RunUntil(() => friends.GetRecommendedFriends().Length > 0);
				// Expected are all rivals except 2002, now a trooper, whose level is within
				// RecommendedLevelLimit of the player's. 2001 was just removed, so it qualifies
				// again if its level fits. The expected side keeps Rivals' order, so it matches
				// the sorted ids only while Rivals are listed in ascending id order.
				Assert.Equal(game.Server.Rivals.Where(r => r.UserId != 2002 && System.Math.Abs(r.Level - game.Server.Player.Level) <= Lornetro.GlobalVars.RecommendedLevelLimit).Select(r => r.UserId.ToString()),
					friends.GetRecommendedFriends().Select(u => u.id).OrderBy(id => id));
				bool searched = false;
				friends.onSearchComplete += () => searched = true;
				// Searching by the fourth rival's name must return that rival alone, id 2004.
				friends.SearchFriendByText(game.Server.Rivals[3].Name);
				StandInGame.RunUntil(() => searched);
				Assert.Equal("2004", friends.searchResults.Single().id);
				StandInGame.Run(game.Client.RemoteInspectClient.RequestRemoteInspect(2004));
				// Remote inspect of 2004 returns a first character whose def id is the one the
				// server assigned first to that rival's team.
				Assert.Equal(game.Server.Rivals[3].Team.assignedEddies[0].characterDefId, game.Client.RemoteInspectClient.GetRemotePlayerWithId(2004).characters[0].characterData.ItemDef_Id);
			}
		}

		[Fact]
		public void AGiftFromAnotherPlayerIsCollectedIntoTheItemsItGrantsAndAGiftSentReachesTheFriend()
		{
			using (StandInGame game = new StandInGame())
			{
				game.Server.GiftDefs.Add(new GiftDefDTO { id = 5, name = "coins", itemTx_id = 50 });
				// Gift def 5 grants item transaction 50, which the assertion below shows yields 25
				// of ItemDefIds.SOCIAL.
				game.Server.GiftTxItems[50] = new long[] { ItemDefIds.SOCIAL, 25 };
				game.Server.Gift(2001, 5);
				LogInAndStart(game);
				GiftingController gifting = game.Manager.GiftingController;
				IGiftItem gift = gifting.AllGiftInfo.GiftItems.Values.Single();
				Assert.Equal(game.Server.Rivals[0].Name, ((GiftItem)gift).Sender.username);

				gifting.QueueCollectGift(gift);
				gifting.QueueSendGift(5, 2001, false, "thanks", null);
				// Collect and send are queued and then executed together; the wait ends when the
				// received gift has left AllGiftInfo.
				gifting.ExecutePendingCommands();
				StandInGame.RunUntil(() => gifting.AllGiftInfo.GiftItems.Count == 0);

				Assert.Equal(25, game.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.SOCIAL));
				GiftInstanceDTO sent = game.Server.Gifts.Single();
				Assert.Equal(2001, sent.receiver_user_id);
				Assert.Equal("thanks", sent.message);
			}
		}

		[Fact]
		public void ChatIsConnectedAtLoginAndTextMessagesReachTheOtherPlayerButNotTheSender()
		{
			using (StandInGame game = new StandInGame())
			{
				LogInAndStart(game);
				BlackcombOnlineManager other = new GameObject("other player").AddComponent<BlackcombOnlineManager>();
				// A second online manager signs in to chat as 2001, so messages travel between two
				// real chat clients.
				other.ConnectChat("2001", "token-2001");
				List<string> mine = new List<string>(), theirs = new List<string>();
				game.Manager.ChatMessageHandler.OnPhotonTextMessage = message => mine.Add(message.Message);
				other.ChatMessageHandler.OnPhotonTextMessage = message => theirs.Add(message.Message);
				try
				{
					// Messages are sent only once both clients report ChatReady.
					StandInGame.RunUntil(() => game.Manager.ChatClient.ChatReady && other.ChatClient.ChatReady);
					Assert.True(game.Manager.ChatClient.SendPrivateMessage("2001", "gift sent"));
					StandInGame.RunUntil(() => theirs.Count > 0);
					Assert.True(other.ChatClient.SendPrivateMessage(game.Server.Player.UserId, "thanks"));
					StandInGame.RunUntil(() => mine.Count > 0);

					// Each list holds only the other side's message, so a sender never receives
					// its own message.
					Assert.Equal(new[] { "gift sent" }, theirs);
					Assert.Equal(new[] { "thanks" }, mine);
				}
				finally
				{
					// Both clients are disconnected in finally so their connections do not outlive
					// the test, even when an assertion fails.
					game.Manager.ChatClient.Disconnect();
					other.ChatClient.Disconnect();
				}
			}
		}
	}
}
