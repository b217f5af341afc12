/*
 * Turns costume definition ids into scriptable object names and passes them to a
 * BlackcombCharacterCombiner. Both public BuildCostume overloads resolve the ids, one for a local
 * item instance and one for a remote player's character found by definition. Both then call the
 * private overload. An unknown character gives an empty id array, which leaves the combiner with
 * no parts.
 */
using System.Collections.Generic;
using blackcomb.common;
using blackcomb.common.services.inspect;
using Lornetro;

/// <summary>
/// Dresses character models in the costumes their characters wear.
/// </summary>
public static class CharacterCostumeBuilder
{
	// The scriptable objects of the costume definitions given.
	public static string[] GetListOfCostumePartNames(long[] costumePartIds)
	{
		List<string> names = new List<string>();
		// Null ids give an empty array rather than null.
		if (costumePartIds == null)
		{
			return names.ToArray();
		}
		for (int i = 0; i < costumePartIds.Length; i++)
		{
			// Ids that are not costumes, and costumes without a scriptable object name, are
			// skipped, so the result can be shorter than the input.
			SimCostumeDefinition costume = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Costumes, (int)costumePartIds[i]) as SimCostumeDefinition;
			if (costume != null && !string.IsNullOrEmpty(costume.scriptableObjectName))
			{
				names.Add(costume.scriptableObjectName);
			}
		}
		return names.ToArray();
	}

	// A character of the local player.
	public static void BuildCostume(BlackcombCharacterCombiner combiner, long itemInstanceId)
	{
		IItemDataProvider character = InventoryTools.GetItemDataProviderById(itemInstanceId);
		BuildCostume(combiner, character == null ? new long[0] : InventoryTools.GetAllCostumeDefIdsForCharacter(character));
	}

	// A character of another player, by its definition.
	public static void BuildCostume(BlackcombCharacterCombiner combiner, long characterDefId, long userId)
	{
		long[] costumeIds = new long[0];
		BlackcombRemotePlayer player = RemoteInventoryTools.GetRemotePlayerByUserId(userId);
		if (player != null && player.characters != null)
		{
			foreach (BlackcombRemoteCharacter character in player.characters)
			{
				// The first character with a matching definition id is used; if the player owns
				// none, costumeIds stays empty.
				if (character != null && character.characterData != null && character.characterData.ItemDef_Id == characterDefId)
				{
					costumeIds = InventoryTools.GetAllCostumeDefIdsForCharacter(character);
					break;
				}
			}
		}
		BuildCostume(combiner, costumeIds);
	}

	private static void BuildCostume(BlackcombCharacterCombiner combiner, long[] costumeIds)
	{
		// A null combiner is ignored.
		if (combiner == null)
		{
			return;
		}
		combiner.Combine(GetListOfCostumePartNames(costumeIds));
	}
}
