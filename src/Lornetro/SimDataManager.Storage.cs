namespace Lornetro {
	using System;
	using System.Collections.Generic;

	using GARLETOR.SimData.Enums;

	public partial class SimDataManager {
		private static Dictionary<SimDataTypes, DataFormat> dataFiles;

		private readonly SimDataTypes[] databaseSimDataTypes;

		private Dictionary<SimDataTypes, SimDataWrapper> _simTunableObjectDictionaryBySDTByVersion;

		// A data manager that reads its data files through the given file manager.
		public SimDataManager(SimFileManager fileManager) : this() {
			this.fileManager = fileManager;
		}

		// Every data type has its place from the start, with an empty first version, so that a type
		// whose file is empty or not yet loaded reads as having no objects.
		private Dictionary<SimDataTypes, SimDataWrapper> simTunableObjectDictionaryBySDTByVersion {
			get {
				return _simTunableObjectDictionaryBySDTByVersion;
			}
			set {
				_simTunableObjectDictionaryBySDTByVersion = value;
				foreach (SimDataTypes dataType in Enum.GetValues(typeof(SimDataTypes))) {
					if (dataType == SimDataTypes.LENGTH || value.ContainsKey(dataType)) {
						continue;
					}
					SimDataWrapper wrapper = new SimDataWrapper();
					wrapper.SimData[defaultDataVersion] = new Dictionary<int, SimTunableObject>();
					value[dataType] = wrapper;
				}
			}
		}

		public IEnumerable<int> GetDataVersions(SimDataTypes dataType) {
			List<int> versions = new List<int>(simTunableObjectDictionaryBySDTByVersion[dataType].SimData.Keys);
			versions.Sort();
			return versions;
		}

		public bool ReadData<T>(ref SimTunableObject sto, int dataVersion = defaultDataVersion) where T : SimTunableObject {
			return ReadData(ref sto, dataVersion);
		}

		public bool WriteData<T>(SimTunableObject sto) where T : SimTunableObject {
			return WriteData(sto);
		}

		private partial class DataFormat {
			public DataFormatTypes formatType;
		}
	}
}
