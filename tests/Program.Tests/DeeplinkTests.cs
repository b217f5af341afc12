using Xunit;

namespace Program.Tests
{
	public class DeeplinkTests
	{
		[Fact]
		public void Experiment()
		{
			UnityEngine.StandIn.FrameLoop.Reset();
			using (OnlineSession session = new OnlineSession())
			{
				var resp = OnlineSession.Run(session.Client.DeepLinkClient.Click("abc"));
				Assert.NotNull(resp);
			}
		}
	}
}
