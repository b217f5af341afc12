// Stand-in for the game's server: the CDN files that the client downloads (the asset bundle manifest).
using System.Net;

namespace StandInServer
{
	public static class Cdn
	{
		public static void Answer(HttpListenerResponse response, string file, string cdnUrl)
		{
			if (file.StartsWith("AssetBundlesManifest_") && file.EndsWith(".xml"))
			{
				GameServer.Write(response, 200, "text/xml", "<?xml version=\"1.0\" encoding=\"utf-8\"?><Manifest rootDirectory=\"" + cdnUrl + "\"></Manifest>");
				return;
			}
			GameServer.Write(response, 404, "text/plain", "not found");
		}
	}
}
