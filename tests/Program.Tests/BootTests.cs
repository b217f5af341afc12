using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
	// The start boots the game from GameLoader against the server stand-in, as the README runs it; then the
	// player's tap on Start_Btn takes the new player off the landing screen.
	public class BootTests
	{
		[Fact]
		public void NewPlayerBootsToTheLandingScreenAndStartsTheGame()
		{
			string log = StartRun.Play(StartRun.NewData(), "tap Start_Btn;wait 15;show");

			int tap = log.IndexOf("[start] > tap Start_Btn");
			Assert.True(tap > 0, log);
			string boot = log.Substring(0, tap);
			Assert.Contains("POST /blackcomb-backend-service/healthcheck", boot);
			Assert.Contains("POST /blackcomb-backend-service/accounts/create", boot);
			Assert.Contains("POST /blackcomb-backend-service/blackcombStart", boot);
			Assert.Contains("[start] landing screen ready", boot);
			Assert.Contains("[Fyber] started app", boot);
			Assert.Contains("LoadSimData", boot);
			Assert.DoesNotContain("CANNNOT LOAD FILE", boot);
			Assert.DoesNotContain("[Exception]", boot);
			// The game leads on from the landing screen to a screen of its own (the home screen, or a tutorial's).
			Match stack = Regex.Match(log, @"\[show\] stack: (\w+.*)");
			Assert.True(stack.Success, log);
			Assert.DoesNotContain(Loading.InitialLoadScreen, stack.Value);
		}
	}
}
