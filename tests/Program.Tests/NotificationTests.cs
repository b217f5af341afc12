/*
 * Tests that notification badges, challenge-reset flags and scheduled pushes survive a relaunch
 * through PlayerPrefs. Each test relaunches the game with Launch, which rebuilds every static
 * service, while PlayerPrefs persist. Pausing the frame loop stands for leaving the app, unpausing
 * for coming back, and SaveNotifications writes the list of pushed ids that SavedPushIds reads
 * back.
 */
using System.Collections.Generic;
using blackcomb.common.services.challenges;
using blackcomb.common.services.dailyChallenges;
using blackcomb.common.services.inventory;
using blackcomb.client.services;
using blackcomb.common.services;
using online.client.cache;
using online.client.bootstrap;
using TalviNia;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// xUnit does not run tests of one collection in parallel, so these tests and the others
	/// sharing the static FrameLoop never run at the same time.
	/// </summary>
	[Collection("FrameLoop")]
	public class NotificationTests
	{
		// A launch of the game on this device: the online client (unless a test's game has it), the settings and the
		// notification service set up from what the last launch saved.
		static NotificationService Launch(bool online = false)
		{
			// A test that passes true has a game whose online manager already holds its server
			// session, so resetting the manager would drop that session.
			if (!online)
			{
				FrameLoop.Reset();
				BlackcombOnlineManager.ResetStaticVariables();
				BlackcombOnlineManager.Create(new GameObject("http").AddComponent<UnityHttpProvider>()).Initialize();
			}
			// Clearing the locator and every static instance makes each call a fresh start, while
			// PlayerPrefs are left alone, so whatever the previous Launch saved is what this one
			// loads.
			ServiceLocator.Clear();
			NotificationService.ResetStaticVariables();
			AudioManager.ResetStaticVariables();
			LocManager.ResetStaticVariables();
			new GameObject("AudioManager").AddComponent<AudioManager>();
			// The mixer field is private, so reflection fills it on the instance that
			// SettingsService is given next.
			typeof(AudioManager).GetField("masterMixer", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(AudioManager.Instance, new UnityEngine.Audio.AudioMixer());
			LocManager.Instance.Initialize();
			SettingsService settings = new SettingsService(AudioManager.Instance, LocManager.Instance);
			NotificationService notifications = new GameObject("NotificationService").AddComponent<NotificationService>();
			// Initialize receives the settings; the second launch in
			// PushedNotificationsOfTheLastSessionAreCancelledOnTheNextLaunch relies on its ids
			// being cleared after this.
			notifications.Initialize(settings);
			return notifications;
		}

		static void FreshDevice()
		{
			PlayerPrefs.DeleteAll();
			// DeleteAll removes the prefs of earlier tests; a user id is then stored again under
			// the account key.
			PlayerPrefs.SetString("GameAccountManager.userId", "1234");
		}

		static List<int> SavedPushIds()
		{
			return BlackcombOnlineManager.Instance.PlayerPrefs.LoadJSON<List<int>>("LatestPushedNotificationIds");
		}

		[Fact]
		public void LeavingTheAppSchedulesTheStaminaAndPvpRemindersAndComingBackCancelsThem()
		{
			using (StandInGame game = new StandInGame())
			{
				GameLoader.DataManager = game.Server.Data;
				// Setting the server's stamina before the start call makes the client's cached
				// items carry that quantity of 10.
				game.Server.Player.Items.Find(i => i.itemDef_id == ItemDefIds.STAMINA).quantity = 10;
				BlackcombStartResponse start = StandInGame.Run(game.Client.ServicesClient.Start(new BlackcombStartRequestInput { dateTimeProvider = new DateTimeProvider() }));
				game.Client.PlayerClient.Update(start.player);
				game.Client.ItemTxClient.CacheItemTxData(start.startItemTxResponse);
				// The notification service is launched with the same user id as the server's
				// player.
				PlayerPrefs.SetString("GameAccountManager.userId", game.Server.Player.UserId);
				NotificationService notifications = Launch(true);
				Assert.True(notifications.LocalNotificationsEnabled);

				FrameLoop.Pause(true);
				// Two ids are saved, one for the stamina reminder and one for the PvP reminder.
				Assert.Equal(2, SavedPushIds().Count);
				Assert.Empty(FrameLoop.Exceptions);

				FrameLoop.Pause(false);
				notifications.SaveNotifications();
				// Coming back cancels both reminders, so the saved list is empty rather than
				// missing.
				Assert.Empty(SavedPushIds());
			}
		}

		[Fact]
		public void PushedNotificationsOfTheLastSessionAreCancelledOnTheNextLaunch()
		{
			FreshDevice();
			Launch();
			FrameLoop.Pause(true);
			// On a fresh device, only one push is scheduled when the app is left.
			Assert.Single(SavedPushIds());

			NotificationService next = Launch();
			next.SaveNotifications();
			// Saving straight after a relaunch stores an empty list, so the last session's push
			// was cancelled during Launch.
			Assert.Empty(SavedPushIds());

			next.SetLocalNotifications(false);
			// With local notifications off, this schedule call adds no id.
			next.ScheduleLocalPushNotification(60f, "title", "subtitle", "ticker");
			next.SaveNotifications();
			Assert.Empty(SavedPushIds());
		}

		[Fact]
		public void BadgesAreKeptOverARelaunchAndTheChallengeResetShowsOnlyOnce()
		{
			FetchChallengeResponse today = new FetchChallengeResponse
			{
				DailyChallenges = new[] { new DailyChallengeDto { Id = 1, EndDate = 5000, Status = ChallengeStatus.COMPLETED } }
			};
			FreshDevice();
			NotificationService notifications = Launch();
			// The challenge is COMPLETED, so the count becomes 1 and the first update reports a
			// reset.
			BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient.UpdateDailyChallenges(today);
			notifications.UpdateAllDailyChallenges();
			Assert.Equal(1, notifications.NumCompleteDailyChallenges);
			Assert.True(notifications.IsDailyChallengeReset);
			notifications.AddNewItem(55, 7);
			notifications.AddNewItem(56, 7);
			// Items 55 and 56 both have tag 7, and marking 56 leaves one new item under that tag.
			notifications.MarkItemAsNotNew(56);

			notifications = Launch();
			Assert.Equal(1, notifications.NumCompleteDailyChallenges);
			Assert.True(notifications.IsNewItem(55));
			Assert.False(notifications.IsNewItem(56));
			Assert.Equal(1, notifications.NumberOfNewItemsOfTag(7));

			// Feeding the same challenges again after the relaunch no longer reports a reset,
			// because the seen state was kept over the relaunch.
			BlackcombOnlineManager.Instance.Client.ChallengesClient.DailyChallengesClient.UpdateDailyChallenges(today);
			notifications.UpdateAllDailyChallenges();
			Assert.False(notifications.IsDailyChallengeReset);
		}
	}
}
