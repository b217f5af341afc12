using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace Program.Tests
{
	// The start as README runs it, in its own process (the server stand-in on 127.0.0.1:8080), on a data folder (empty: a
	// new player; kept between runs: a restart on the same saved data), taking the player's commands; its log.
	internal static class StartRun
	{
		public static string NewData()
		{
			return Path.Combine(Path.GetTempPath(), "start-test-" + Guid.NewGuid().ToString("N"));
		}

		// A data folder whose player has done the first tutorial: the local save the game keeps of it until the server has it.
		public static string PlayerPastTheTutorial()
		{
			string data = NewData();
			Directory.CreateDirectory(Path.Combine(data, "persistent"));
			File.WriteAllText(Path.Combine(data, "persistent", "PlayerPrefs.txt"), BlackcombTutorialManager.PLAYER_PREFS_UNSENT + "\ts\t1\n");
			return data;
		}

		public static string Play(string data, string commands, string arguments = "")
		{
			var start = new ProcessStartInfo("dotnet", "\"" + Path.Combine(AppContext.BaseDirectory, "Start.dll") + "\" " + arguments)
			{
				RedirectStandardInput = true,
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
			};
			start.Environment["UNITY_STANDIN_DATA"] = data;
			using (Process process = Process.Start(start))
			{
				process.BeginErrorReadLine();
				process.StandardInput.Write(commands.Replace(";", "\n") + "\n");
				process.StandardInput.Close();
				string log = process.StandardOutput.ReadToEnd();
				Assert.True(process.WaitForExit(300000));
				return log;
			}
		}

		// The log holds each part in turn; the part of it up to the last has no exception.
		public static void Shows(string log, params string[] parts)
		{
			int at = 0;
			foreach (string part in parts)
			{
				int found = log.IndexOf(part, at, StringComparison.Ordinal);
				Assert.True(found >= 0, "missing after " + at + ": " + part + "\n" + log);
				at = found + part.Length;
			}
			Assert.DoesNotContain("[Exception]", log.Substring(0, at));
		}
	}
}
