using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Program.Tests
{
	// Job 1: the start boots the game from GameLoader against the server stand-in, as the README runs it.
	public class BootTests
	{
		[Fact]
		public void NewPlayerBootsToTheLandingScreensStartButton()
		{
			string data = Path.Combine(Path.GetTempPath(), "boot-test-" + Guid.NewGuid().ToString("N"));
			var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Start.dll"))
			{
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
				string log = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(300000));

				Assert.True(process.ExitCode == 0, log + error);
				Assert.Contains("POST /blackcomb-backend-service/healthcheck", log);
				Assert.Contains("POST /blackcomb-backend-service/accounts/create", log);
				Assert.Contains("POST /blackcomb-backend-service/blackcombStart", log);
				Assert.Contains("[start] landing screen ready", log);
				Assert.Contains("LoadSimData", log);
				Assert.DoesNotContain("CANNNOT LOAD FILE", log);
				Assert.DoesNotContain("[Exception]", log);
			}
		}
	}
}
