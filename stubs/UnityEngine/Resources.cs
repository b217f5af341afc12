// Stand-in for Unity's UnityEngine.Resources: hands out the assets the host registered (StandIn.Assets), loads text assets from the project's resources folder ($UNITY_STANDIN_RESOURCES, else src/Resources found above the program), else the host's answer (StandIn.Assets.Unlisted) or null.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Resources
	{
		static string folder;

		internal static string Folder
		{
			get
			{
				if (folder != null)
					return folder;
				string env = Environment.GetEnvironmentVariable("UNITY_STANDIN_RESOURCES");
				if (!string.IsNullOrEmpty(env))
					return folder = env;
				for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
				{
					string candidate = Path.Combine(d.FullName, "src", "Resources");
					if (Directory.Exists(candidate))
						return folder = candidate;
				}
				return folder = "";
			}
		}

		static string FindFile(string path)
		{
			if (Folder.Length == 0)
				return null;
			string full = Path.Combine(Folder, path.Replace('/', Path.DirectorySeparatorChar));
			string dir = Path.GetDirectoryName(full);
			if (!Directory.Exists(dir))
				return null;
			string baseName = Path.GetFileName(full);
			return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == baseName || Path.GetFileName(f) == baseName);
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return (T)Load(path, typeof(T));
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object registered = StandIn.Assets.Find(path, systemTypeInstance);
			if (registered != null)
				return registered;
			string file = FindFile(path);
			if (file == null || !systemTypeInstance.IsAssignableFrom(typeof(TextAsset)))
				return StandIn.Assets.Find(path, systemTypeInstance, true);
			return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
		}

		public static ResourceRequest LoadAsync(string path)
		{
			return LoadAsync(path, typeof(Object));
		}

		public static ResourceRequest LoadAsync(string path, Type type)
		{
			return new ResourceRequest(Load(path, type));
		}

		/// <summary>
		/// Does nothing here; Unity's UnloadAsset frees the asset's memory.
		/// </summary>
		public static void UnloadAsset(Object assetToUnload)
		{
		}

		/// <summary>
		/// Frees nothing and is already done when returned, while Unity's unloads unreferenced
		/// assets over the following frames.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets()
		{
			return new AsyncOperation(true);
		}
	}
}
