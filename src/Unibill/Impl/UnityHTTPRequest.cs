/*
 * Adapts Unity's WWW class to the HTTP request and fetcher interfaces, adds whole-file text
 * helpers, and unpacks zip streams into a folder while skipping entries that would land outside
 * it. UnityURLFetcher starts a request, keeps a wrapper for it and returns the raw WWW, and
 * getResponse later hands back that wrapper. Constant tables for blackboard keys, condition types
 * and info-panel settings follow.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Uniject;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;


namespace Unibill.Impl
{
	/// <summary>
	/// Each getter forwards to the wrapped WWW when read; nothing is cached here.
	/// </summary>
	public class UnityHTTPRequest : IHTTPRequest {
		private WWW w;
		
		public UnityHTTPRequest (WWW w) {
			this.w = w;
		}
		
		
		public Dictionary<string, string> responseHeaders {
			get {
				return w.responseHeaders;
			}
		}
		
		public byte[] bytes {
			get {
				return w.bytes;
			}
		}
		
		public string contentString {
			get {
				return w.text;
			}
		}
		
		public string error {
			get {
				return w.error;
			}
		}
		
	}

	public class UnityURLFetcher : IURLFetcher {
		/// <summary>
		/// Only the most recent request is held: a second doGet or doPost replaces it, so
		/// getResponse must be called before the next request starts.
		/// </summary>
		private UnityHTTPRequest request;

		public object doGet (string url, Dictionary<string, string> headers) {
			// Passing null post data makes WWW issue a GET that carries the given headers.
			var www = new WWW (url, null, headers);
			request = new UnityHTTPRequest (www);
			return www;
		}

		public object doPost (string url, Dictionary<string, string> parameters) {
			var form = new WWWForm ();
			// Each parameter becomes one form field; an empty dictionary posts an empty form, and
			// a null one throws in the foreach.
			foreach (KeyValuePair<string, string> kvp in parameters) {
				form.AddField (kvp.Key, kvp.Value);
			}
			var www = new WWW (url, form);
			request = new UnityHTTPRequest (www);
			return www;
		}

		public IHTTPRequest getResponse () {
			return request;
		}
	}

	public class Util {
		public static string ReadAllText (string path) {
			using (var reader = new StreamReader (path)) {
				return reader.ReadToEnd ();
			}
		}

		public static void WriteAllText (string path, string text) {
			using (var writer = new StreamWriter (path)) {
				writer.Write (text);
			}
		}
	}

	public class ZipUtils {
		public static void decompress (Stream stream, string outputPath) {
			var zipStream = new ZipInputStream (stream);
			ZipEntry entry = zipStream.GetNextEntry ();
			byte[] buffer = new byte[4096];
			// An empty outputPath falls back to the current directory, which matches Path.Combine
			// leaving entry names relative when outputPath is empty.
			string baseDir = Path.GetFullPath (outputPath.Length > 0 ? outputPath : ".");
			while (entry != null) {
				string entryName = entry.Name;
				string fullPath = Path.Combine (outputPath, entryName);
				if (!IsInside (baseDir, fullPath)) {
					// The next entry must be fetched before continue, or the loop would test the
					// same entry forever.
					entry = zipStream.GetNextEntry ();
					continue;
				}
				string directory = Path.GetDirectoryName (fullPath);
				if (directory.Length > 0) {
					Directory.CreateDirectory (directory);
				}
				// Directory entries only get their folder created above; file entries are copied
				// from the zip stream, which yields just the current entry's data.
				if (!entry.IsDirectory) {
					using (FileStream output = File.Create (fullPath)) {
						Copy (zipStream, output, buffer);
					}
				}
				entry = zipStream.GetNextEntry ();
			}
		}

		private static bool IsInside (string baseDir, string path) {
			string full = Path.GetFullPath (path);
			// The trailing separator stops a sibling that shares the prefix from passing: with
			// baseDir "/data/out", "/data/outside/a" fails while "/data/out/a" passes. The ordinal
			// comparison is case-sensitive.
			string prefix = baseDir.EndsWith (Path.DirectorySeparatorChar.ToString ()) ? baseDir : baseDir + Path.DirectorySeparatorChar;
			return full == baseDir || full.StartsWith (prefix, StringComparison.Ordinal);
		}

		private static void Copy (Stream source, Stream destination, byte[] buffer) {
			bool copying = true;
			while (copying) {
				int read = source.Read (buffer, 0, buffer.Length);
				if (read > 0) {
					destination.Write (buffer, 0, read);
				} else {
					destination.Flush ();
					copying = false;
				}
			}
		}
	}
}

/// <summary>
/// All values are distinct, so no two keys collide, but three differ from their names: ACTION_ID is
/// "ABILITY_ID", HEALING_TARGET_ID is "HEALTH_CHARACTER_ID" and TARGET_IDS is "TARGETS_IDS".
/// </summary>
public static class BlackboardKeys{

	/// SIMULATOR
	public const string SIM_MANAGER = "SIM_MANAGER";
	
	/// AGENT
	public const string AGENT_ID = "AGENT_ID";
	
	/// TARGET
	public const string TARGET_ENEMY_ID = "TARGET_ENEMY_ID";
	public const string TARGET_ALLY_ID = "TARGET_ALLY_ID";
	public const string TARGET_ID = "TARGET_ID";
	public const string TARGET_IDS = "TARGETS_IDS";
	
	/// ACTION / ABILITY
	public const string ACTION_ID = "ABILITY_ID";
	public const string ACTION_RATING_MIN = "ACTION_RATING_MIN";
	public const string ACTION_AI_TYPE = "ACTION_AI_TYPE";
	public const string ACTION_RATING_MAX = "ACTION_RATING_MAX";
	public const string ALLY_ID = "ALLY_ID";
	public const string SUBTREE_TARGET = "SUBTREE_TARGET";
	public const string SUBTREE_ACTION = "SUBTREE_ACTION";
	public const string SUBTREE_OVERRIDE = "SUBTREE_OVERRIDE";
	public const string ACTION_COOLDOWN = "ACTION_COOLDOWN";
	public const string ACTION_COOLDOWN_CURRENT = "ACTION_COOLDOWN_CURRENT";
	
	/// HEALTH
	public const string HEALING_TARGET_ID = "HEALTH_CHARACTER_ID";
	public const string HEALTH_TREASHOLD = "HEALTH_TREASHOLD";
	
	/// BUFF DEBUFF
	public const string LAST_ABILITY_TARGET_ID = "LAST_ABILITY_TARGET_ID";
	
	/// ROLL DICE
	public const string ROLL_DICE_THRESHOLD = "ROLL_DICE_THRESHOLD";
	
	/// DEVIANCE
	public const string TARGET_DEVIANCE_CHANCE = "TARGET_DEVIANCE_CHANCE";
	public const string ACTION_DEVIANCE_CHANCE = "ACTION_DEVIANCE_CHANCE";
}

public static class BlackSimConditionType{
	/// <summary>
	/// None is 0, so an int field left at its default reads as None; the other types run from 1 to
	/// 5.
	/// </summary>
	public const int None = 0;
	public const int DelaySeconds = 1;
	public const int Health = 2;
	public const int EnemiesKillCount = 3;
	public const int EnemiesRemainingCount = 4;
	public const int EnemyCharacterKilled = 5;
}

public static class AgentInfoPanelLocation
{
	public const string Default = "Default";
	public const string ScreenAnchorTopRight = "ScreenAnchorTopRight";
	public const string World = "World";
}

public static class AgentInfoPanelType
{
	public const string Default = "Default";
	public const string CustomBossA = "CustomBossA";
}
