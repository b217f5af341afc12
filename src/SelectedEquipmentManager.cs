using System.Collections.Generic;
using common.x.tinyjson;

// Class: SelectedEquipmentManager
//
// How often each piece of the player's selected equipment was used since the last sync.
//
public static class SelectedEquipmentManager
{
	private static readonly Dictionary<string, int> usage = new Dictionary<string, int>();

	public static string GetUpdatedUsage()
	{
		return JSON.Dump(usage, EncodeOptions.NoTypeHints);
	}
}
