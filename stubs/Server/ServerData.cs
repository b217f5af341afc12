// Stand-in for the game's server: its copy of the game's data - the shipped data files (src/WaterBoatResources/DataScripts,
// copied beside the program as DataScripts), each named by the key the game asks for, read through the game's own SimDataManager.
using System;
using System.IO;
using Lornetro;

namespace StandInServer
{
	public static class ServerData
	{
		public static string Folder
		{
			get { return Path.Combine(AppContext.BaseDirectory, "DataScripts"); }
		}

		public static SimDataManager Load()
		{
			SimDataManager data = new SimDataManager(new FolderFileManager());
			data.LoadAll();
			return data;
		}

		private class FolderFileManager : SimFileManager
		{
			public override string LoadCSV(string filename)
			{
				string path = Path.Combine(Folder, filename + ".csv");
				return File.Exists(path) ? File.ReadAllText(path) : base.LoadCSV(filename);
			}
		}
	}
}
