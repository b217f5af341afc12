using System;
using System.Diagnostics;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Program.Tests
{
	// Job 1: the start boots the game from GameLoader against the server stand-in, as the README runs it; then the
	// player's tap on Start_Btn takes the new player off the landing screen.
	public class BootTests
	{
		[Fact]
		public void NewPlayerBootsToTheLandingScreenAndStartsTheGame()
		{
			string data = Path.Combine(Path.GetTempPath(), "boot-test-" + Guid.NewGuid().ToString("N"));
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll"))
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			start.Environment["UNITY_STANDIN_DATA"] = data;
			using (Process process = Process.Start(start))
			{
				string error = null;
				process.ErrorDataReceived += (sender, e) => error += e.Data;
				process.BeginErrorReadLine();
				process.StandardInput.Write("tap Start_Btn\nwait 15\nshow\n");
				process.StandardInput.Close();
				string log = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(300000));

				int tap = log.IndexOf("[start] > tap Start_Btn");
				Assert.True(tap > 0, log + error);
				string boot = log.Substring(0, tap);
				Assert.Contains("POST /blackcomb-backend-service/healthcheck", boot);
				Assert.Contains("POST /blackcomb-backend-service/accounts/create", boot);
				Assert.Contains("POST /blackcomb-backend-service/blackcombStart", boot);
				Assert.Contains("[start] landing screen ready", boot);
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
}
