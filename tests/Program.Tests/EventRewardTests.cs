/*
 * Tests the new player calendar and the interval reward against an OnlineSession server. Calendar
 * replaces the server's event rewards with a three-day calendar and copies the player to the
 * client. The test claims one more time than each reward allows: every due claim must pay, and the
 * extra claim must be refused. A single failures list gathers errors from the data request and
 * from both kinds of claim, so its final contents show exactly which claims were refused. Gold and
 * item quantities are then compared on both the server and the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using blackcomb.common.services.inventory;
using blackcomb.common.services.loot;
using Lornetro;
using TalviNia.Analytics;
using UnityEngine;
using blackcomb.common.services.eventRewards;
using Lornetro.Events;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class EventRewardTests
	{
		// The new player calendar on the server: three days, day n gives 10 * n of item 3004.
		static OnlineSession Calendar()
		{
			OnlineSession session = new OnlineSession();
			session.Server.Player.EventRewards.Clear();
			// Days 1 to 3 give 10, 20 and 30 of item 3004, which is 60 in all.
			for (int day = 1; day <= 3; day++)
			{
				session.Server.Player.EventRewards.Add(new BlackcombEventRewardDto
				{
					id = day, name = "newplayer", version = 1, sequence = day,
					txProgram = "[{\"ItemDefId\":3004,\"Quantity\":" + (10 * day) + "}]"
				});
			}
			session.Client.PlayerClient.Update(session.Server.Player.PlayerDto());
			return session;
		}

		// The new player calendar, then the interval reward as its button claims it: each lands its reward when due; a claim
		// made early is refused.
		[Fact]
		public void CalendarAndIntervalRewardLandWhenDueAndEarlyClaimsAreRefused()
		{
			FrameLoop.Reset();
			EventBus.ResetStaticVariables();
			using (OnlineSession session = Calendar())
			{
				// The first collection was two days ago, so every claim reports 2 days from the
				// start.
				session.Server.Player.NewPlayerFirstCollection = DateTime.UtcNow.AddDays(-2);
				GameLoader.DataManager = session.Server.Data;
				int goldBefore = session.Server.Player.Items.Where(i => i.itemDef_id == ItemDefIds.GOLD).Sum(i => i.quantity);
				EventRewardManager events = new EventRewardManager();
				List<string> failures = new List<string>();
				// The failure callback appends to the same list later claims use, so no entry here
				// means the data request succeeded.
				events.RequestEventRewardData(failures.Add);
				Assert.True(OnlineSession.RunFramesUntil(() => !events.IsWaitingForServerResponse));
				Assert.Equal(3, events.NewPlayerCalendarLength);

				List<int> claimed = new List<int>();
				List<int> daysFromStart = new List<int>();
				int ended = 0;
				events.onEventEnd += type => ended++;
				Singleton<EventBus>.Instance.AddListener<EventRewardClaimEvent>((sender, e) => daysFromStart.Add(e.daysFromStart));
				// Four claims for a three-day calendar: days 1 to 3 pay and end the event once,
				// and the fourth is refused with ERNP03.
				for (int day = 1; day <= 4; day++)
				{
					events.ClaimReward(EventRewardType.NEW_PLAYER, (seq, reward) => claimed.Add(seq),
						(error, debugCode, retry) => failures.Add(debugCode));
					Assert.True(OnlineSession.RunFramesUntil(() => !events.IsWaitingForServerResponse));
				}

				Assert.Equal(new[] { 1, 2, 3 }, claimed);
				Assert.Equal(1, ended);
				Assert.Equal(new[] { "ERNP03" }, failures);
				Assert.Equal(new[] { 2, 2, 2 }, daysFromStart);
				// 10 + 20 + 30 = 60 of item 3004 in the client cache.
				Assert.Equal(60, session.Client.ItemTxClient.GetItemDefQuantity(3004));
				Assert.True(session.Client.PlayerClient.Player.newPlayerRewardsCompleted);
				Assert.True(events.HasRewardBeenCollected(EventRewardType.NEW_PLAYER, 3));

				// The interval reward, switched on by the operators.
				ScreenManager.ResetStaticVariables();
				LeanplumManager.ResetStaticVariables();
				Singleton<LeanplumManager>.Instance.Initialize("app", "key", "1", LeanplumManager.LeanplumMode.Production, session.Server.Player.UserId, true);
				ServiceLocator.Unregister<BlackcombTutorialManager>();
				ServiceLocator.Register(new GameObject("tutorial").AddComponent<BlackcombTutorialManager>());
				session.Client.ItemTxClient.CacheItemTxData(session.Server.Player.ItemTxStart());
				Singleton<SpecialOffersManager>.Instance.InitializeCache();
				IntervalRewardsManager interval = Singleton<SpecialOffersManager>.Instance.IntervalRewardsManager;
				interval.CalculateRewardsAccrued(IntervalRewardType.reward_A);
				int accrued = interval.RewardsAccrued;
				Assert.True(accrued > 0);
				List<LootTableEvaluatorOutput> loot = new List<LootTableEvaluatorOutput>();
				// Runs accrued + 1 claims, so the last one comes before anything is due; that
				// makes two failures in all, together with ERNP03.
				for (int claim = 0; claim <= accrued; claim++)
				{
					interval.ClaimRewards(IntervalRewardType.reward_A, loot.Add, (description, error) => failures.Add(error));
					Assert.True(OnlineSession.RunFramesUntil(() => !interval.IsWaitingForServerResponse));
					// Each claim's rewards are marked as shown before the next claim.
					interval.OnRewardsShown();
				}
				Assert.Equal(accrued, loot.Count);
				Assert.Equal(2, failures.Count);
				int gold = (int)loot.Sum(l => l.Gold.Quantity);
				Assert.True(gold > 0);
				// The summed loot gold must equal the gold gained on the server and in the client
				// cache.
				Assert.Equal(gold, session.Server.Player.Items.Where(i => i.itemDef_id == ItemDefIds.GOLD).Sum(i => i.quantity) - goldBefore);
				Assert.Equal(gold, session.Client.ItemTxClient.GetItemDefQuantity(ItemDefIds.GOLD) - goldBefore);
				ServiceLocator.Unregister<BlackcombTutorialManager>();
			}
		}
	}
}
