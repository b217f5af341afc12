using UnityEngine;

namespace TalviNia
{
	// Class: DeviceQualityManager
	//
	// How much the device can take: a quality level chosen from its memory (or
	// the one the analytics service recommends for the model), which tells
	// whether shadows and high-quality effects are on and whether to save memory.
	//
	public class DeviceQualityManager : Singleton<DeviceQualityManager>
	{
		public const string QUALITY_LOW = "Low";
		public const string QUALITY_MEDIUM = "Medium";
		public const string QUALITY_HIGH = "High";

		public class DeviceStats
		{
			public string name;
			public string quality;
		}

		private DeviceStats stats;

		public static new void ResetStaticVariables()
		{
			SingletonResetStaticVariables();
		}

		public DeviceStats currentDeviceStats
		{
			get
			{
				if (stats == null)
				{
					int memory = SystemInfo.systemMemorySize;
					stats = new DeviceStats
					{
						name = SystemInfo.deviceModel,
						quality = memory < 1500 ? QUALITY_LOW : (memory < 3000 ? QUALITY_MEDIUM : QUALITY_HIGH)
					};
				}
				return stats;
			}
		}

		// Takes the quality recommended for this device model.
		public void QualityOverride(string qualitySetting)
		{
			if (string.IsNullOrEmpty(qualitySetting))
			{
				return;
			}
			currentDeviceStats.quality = qualitySetting;
		}

		public bool LowMemoryDevice()
		{
			return currentDeviceStats.quality == QUALITY_LOW;
		}

		public bool ShadowMappingEnabled()
		{
			return currentDeviceStats.quality == QUALITY_HIGH;
		}

		public bool VFXEnabled()
		{
			return currentDeviceStats.quality != QUALITY_LOW;
		}

		public bool VFXHighQuality()
		{
			return currentDeviceStats.quality == QUALITY_HIGH;
		}
	}
}
