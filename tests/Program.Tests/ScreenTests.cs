using TalviNia.Tags;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Program.Tests
{
	/// <summary>
	/// xUnit runs the tests of one collection one after another. These share the static frame loop
	/// and screen state.
	/// </summary>
	[Collection("FrameLoop")]
	public class ScreenTests
	{
		// The EmptyTrooperViewPopup as its prefab would be: a header label and a close
		// button, tagged, under the screen object.
		static GameObject MakeEmptyTrooperViewPopup(out UILabel header, out GameObject closeButton)
		{
			GameObject screen = new GameObject("EmptyTrooperViewPopup");
			screen.transform.SetParent(ScreenManager.Instance.transform, false);

			GameObject headerGo = new GameObject("Header");
			headerGo.transform.SetParent(screen.transform, false);
			header = headerGo.AddComponent<UILabel>();
			// The tag names are the ones the popup binds when it is pushed.
			RagTag.Add(headerGo, "Header_Label");

			closeButton = new GameObject("Close");
			closeButton.transform.SetParent(screen.transform, false);
			closeButton.AddComponent<UIButton>();
			RagTag.Add(closeButton, "Close_Btn");

			screen.AddComponent<EmptyTrooperViewPopup>();
			return screen;
		}

		static void Reset()
		{
			FrameLoop.Reset();
			ScreenManager.ResetStaticVariables();
		}

		[Fact]
		public void PushedScreenHasItsTaggedFieldsBound()
		{
			Reset();
			UILabel header;
			GameObject closeButton;
			MakeEmptyTrooperViewPopup(out header, out closeButton);

			EmptyTrooperViewPopup popup = ScreenManager.Instance.PushScreen<EmptyTrooperViewPopup>();
			popup.SetUp("sarah");

			Assert.Same(popup, ScreenManager.Instance.GetTopScreen());
			Assert.True(popup.IsPushed);
			// SetUp upper-cases the name: "sarah" becomes "SARAH".
			Assert.Equal("SARAH", header.text);
		}

		[Fact]
		public void TaggedCloseButtonPopsTheScreenBackToTheOneBelow()
		{
			Reset();
			UILabel header;
			GameObject closeButton;
			MakeEmptyTrooperViewPopup(out header, out closeButton);

			BlockingScreen below = ScreenManager.Instance.PushScreen<BlockingScreen>();
			EmptyTrooperViewPopup popup = ScreenManager.Instance.PushScreen<EmptyTrooperViewPopup>();
			Assert.Same(popup, ScreenManager.Instance.GetTopScreen());

			// Acts as a click on the tagged close button.
			closeButton.SendMessage("OnClick");

			Assert.False(popup.IsPushed);
			Assert.False(popup.gameObject.activeSelf);
			Assert.Same(below, ScreenManager.Instance.GetTopScreen());
			// Only the BlockingScreen is left on the stack.
			Assert.Single(ScreenManager.Instance.GetScreenStack());
		}
	}
}
