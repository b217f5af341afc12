// Stand-in for the game's server: the CDN files that the client downloads - the asset bundle manifest, listing the base
// bundle and the onboarding bundles that the game asks for, and those bundles, each sent with the header, block hashes and
// checksum that the client's AssetBundleManager checks. The game's data files (DataScripts beside the program) are the
// assets of the core onboarding bundle, packed as a zip (the AssetBundle stand-in's layout); the other bundles are blank
// (the base bundle lists the scriptable objects that the data names: blank art, which the host answers for).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using blackcomb.common.services.hash;
using JalleMex;
using Lornetro;

namespace StandInServer
{
	public static class Cdn
	{
		private static readonly Dictionary<string, byte[]> bundles = new Dictionary<string, byte[]>();
		private static readonly Dictionary<string, string> names = new Dictionary<string, string>();
		private static readonly Dictionary<string, List<string>> assets = new Dictionary<string, List<string>>();

		public const string DataBundleName = "bundle_ui_core";
		public const string DataAssetFolder = "WaterBoatResources/DataScripts/";
		public const string ScriptableObjectFolder = "Assets/ScriptableObjects/";

		static Cdn()
		{
			var bundleNames = new List<string> { BACaseAssets.BASE_BUNDLE_NAME };
			FieldInfo onboarding = typeof(AssetBundlePreloader).GetField("onboardingBundles", BindingFlags.NonPublic | BindingFlags.Static);
			bundleNames.AddRange((List<string>)onboarding.GetValue(null));
			foreach (string name in bundleNames.Distinct())
			{
				var paths = new List<string>();
				byte[] content = name == DataBundleName ? DataBundle(paths) : Encoding.UTF8.GetBytes("blank placeholder bundle " + name);
				if (name == BACaseAssets.BASE_BUNDLE_NAME)
					paths.AddRange(ScriptableObjects());
				string sha1 = Convert.ToHexString(SHA1.HashData(content)).ToLowerInvariant();
				bundles[sha1] = content;
				names[sha1] = name;
				assets[sha1] = paths;
			}
		}

		// The scriptable objects the data names (the abilities' and effects', the characters'), blank art in the base bundle.
		private static IEnumerable<string> ScriptableObjects()
		{
			SimDataManager data = ServerData.Load();
			foreach (SimDataTypes type in new[] { SimDataTypes.Actions, SimDataTypes.Effects })
			{
				foreach (SimTunableObject tunable in data.GetAllTunableObjectsOfType(type).Values)
				{
					if (!string.IsNullOrEmpty(tunable.tunableScriptableObject))
						yield return ScriptableObjectFolder + "Abilities/" + tunable.tunableScriptableObject + ".asset";
				}
			}
			foreach (SimCharacterDefinition character in data.GetAllTunableObjectsOfType(SimDataTypes.Characters).Values)
			{
				if (!string.IsNullOrEmpty(character.characterScriptableObject))
					yield return ScriptableObjectFolder + "Characters/" + character.characterScriptableObject + ".asset";
			}
		}

		// A zip of the data files, each entry named by its asset path.
		private static byte[] DataBundle(List<string> paths)
		{
			using (var stream = new MemoryStream())
			{
				using (var zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					foreach (string file in Directory.GetFiles(ServerData.Folder).OrderBy(f => f, StringComparer.Ordinal))
					{
						string path = DataAssetFolder + Path.GetFileName(file);
						ZipArchiveEntry entry = zip.CreateEntry(path);
						entry.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
						using (Stream entryStream = entry.Open())
						{
							byte[] content = File.ReadAllBytes(file);
							entryStream.Write(content, 0, content.Length);
						}
						paths.Add(path);
					}
				}
				return stream.ToArray();
			}
		}

		public static void Answer(HttpListenerResponse response, string file, string cdnUrl)
		{
			if (file.StartsWith("AssetBundlesManifest_") && file.EndsWith(".xml"))
			{
				var xml = new StringBuilder("<?xml version=\"1.0\" encoding=\"utf-8\"?><Manifest rootDirectory=\"" + cdnUrl + "\">");
				foreach (KeyValuePair<string, byte[]> bundle in bundles)
				{
					xml.Append("<Bundle name=\"" + names[bundle.Key] + "\" sha1=\"" + bundle.Key + "\" size=\"" + (bundle.Value.Length + 1023) / 1024 + "\">");
					foreach (string path in assets[bundle.Key])
					{
						xml.Append("<Asset path=\"" + SecurityElement.Escape(path) + "\" type=\"" + (path.StartsWith(ScriptableObjectFolder) ? "ScriptableObject" : "TextAsset") + "\" />");
					}
					xml.Append("</Bundle>");
				}
				GameServer.Write(response, 200, "text/xml", xml.Append("</Manifest>").ToString());
				return;
			}
			string[] parts = file.Split('/');
			byte[] content;
			if (parts.Length == 2 && parts[1] == AssetBundleManager.BUNDLES_VERSION && bundles.TryGetValue(parts[0], out content))
			{
				GameServer.Write(response, 200, "application/octet-stream", Packed(content));
				return;
			}
			GameServer.Write(response, 404, "text/plain", "not found");
		}

		// Format byte, sizes, one hash a block, the header's checksum, then the bundle itself (uncompressed).
		private static byte[] Packed(byte[] content)
		{
			var header = new List<byte> { AssetBundleManager.BUNDLE_FORMAT_UNCOMPRESSED };
			header.AddRange(BitConverter.GetBytes(content.Length));
			header.AddRange(BitConverter.GetBytes(content.Length));
			for (int offset = 0; offset < content.Length; offset += AssetBundleManager.BLOCK_HASH_BLOCKSIZE)
			{
				int length = Math.Min(AssetBundleManager.BLOCK_HASH_BLOCKSIZE, content.Length - offset);
				header.AddRange(BitConverter.GetBytes(BlackcombXxHashEx.Hash(content, offset, length)));
			}
			ulong checksum = BlackcombXxHashEx.Hash(header.ToArray(), 0, header.Count);
			header.AddRange(BitConverter.GetBytes(checksum));
			header.AddRange(content);
			return header.ToArray();
		}
	}
}
