/*
 * Checks that the deeplinking manager follows each link the app is opened with during one session.
 * The link is set as the application's URL, and a one-button popup with tagged title and
 * description labels is built by hand. The test then reads those labels to see what each link
 * showed. The first link is processed directly; the second arrives through a focus message once
 * the first has finished.
 */
using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	public class DeeplinkTests
	{
		// The app opened from a link: the link as the OS hands it to the host.
		static void OpenedWith(string key, string value)
		{
			// The key and value form a single query pair of the opened URL.
			Application.absoluteURL = "game://open?" + key + "=" + value;
		}

		// The one-button popup as its prefab would be: title and description labels, tagged, under the screen.
		static UILabel[] MakeGenericPopupOne()
		{
			GameObject screen = new GameObject("GenericPopupOne");
			screen.transform.SetParent(ScreenManager.Instance.transform, false);
			UILabel[] labels = new UILabel[2];
			string[] tags = { "TitleLabel", "DescLabel" };
			for (int i = 0; i < 2; i++)
			{
				GameObject label = new GameObject(tags[i]);
				label.transform.SetParent(screen.transform, false);
				labels[i] = label.AddComponent<UILabel>();
				// The tags are the names the popup uses to find its title and description labels.
				RagTag.Add(label, tags[i]);
			}
			screen.AddComponent<GenericPopupOne>();
			return labels;
		}

		[Fact]
		public void EachLinkOfTheSessionIsFollowed()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
			BlackcombTutorialManager.ResetStaticVariables();
			BlackcombDeeplinkingManager.ResetStaticVariables();
			using (OnlineSession session = new OnlineSession())
			{
				session.Server.Player.Progress = "1,13";
				session.Client.PlayerClient.Update(session.Server.Player.PlayerDto());
				BlackcombTutorialManager tutorials = new GameObject("tutorials").AddComponent<BlackcombTutorialManager>();
				// Tutorial progress is loaded from the server player's progress string set above.
				tutorials.LoadTutorialProgress(GameLoader.DataManager);
				ServiceLocator.Unregister<BlackcombTutorialManager>();
				ServiceLocator.Register<BlackcombTutorialManager>(tutorials);
				UILabel[] popup = MakeGenericPopupOne();

				BlackcombDeeplinkingManager links = Singleton<BlackcombDeeplinkingManager>.Instance;
				links.Initialize();
				OpenedWith("redeemKey", "GIFT-1");
				links.ProcessParameters();
				Assert.True(OnlineSession.RunFramesUntil(() => ScreenManager.Instance.GetTopScreen() is GenericPopupOne));
				Assert.Equal(new[] { "UNKNOWN_CODE", "REDEEM_FAIL" }, new[] { popup[0].text, popup[1].text });
				// The redeem code was reported to the server as a click before the popup showed.
				Assert.Contains("GET /blackcomb-backend-service/deeplink/GIFT-1/click", session.Server.Requests);
				ScreenManager.Instance.PopScreen();
				// Waiting until processing ends keeps the second link from overlapping the first.
				Assert.True(OnlineSession.RunFramesUntil(() => !links.IsProcessing));

				OpenedWith("message", "WELCOME_BACK");
				// Sends the message a return to the app would send, so the new URL is read again.
				links.SendMessage("OnApplicationFocus", true);
				Assert.True(OnlineSession.RunFramesUntil(() => ScreenManager.Instance.GetTopScreen() is GenericPopupOne));
				Assert.Equal(new[] { "WELCOME_BACK", "DEEP_LINK_MESSAGE" }, new[] { popup[0].text, popup[1].text });
			}
		}
	}
}
