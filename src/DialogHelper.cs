using System.Collections.Generic;
using Lornetro;
using TalviNia;

/// <summary>
/// Turns the dialogue script of a world (space map) or of a world difficulty into the lines of a dialog cut scene.
/// A line on the right is said by the enemy side, one on the left by the player's side.
/// </summary>
public static class DialogHelper
{
	const string RIGHT = "right";

	public static List<Dialog> BuildDialogsForSpaceMap(SimWorldDefinition worldDef)
	{
		return BuildDialogs(worldDef != null ? worldDef.Dialogue : null);
	}

	public static List<Dialog> BuildDialogsForWorld(SimWorldDifficultyDefinition worldDifficulty)
	{
		return BuildDialogs(worldDifficulty != null ? worldDifficulty.Dialogue : null);
	}

	static List<Dialog> BuildDialogs(SimFrontEndDialogueDefinition[] lines)
	{
		List<Dialog> dialogs = new List<Dialog>();
		if (lines == null)
		{
			return dialogs;
		}

		foreach (SimFrontEndDialogueDefinition line in lines)
		{
			if (line == null)
			{
				continue;
			}

			Dialog dialog = new Dialog();
			dialog.text = LocManager.Instance.GetLocString(line.locText);
			dialog.position = string.Equals(line.position, RIGHT, System.StringComparison.OrdinalIgnoreCase) ? Dialog.DialogPosition.RIGHT : Dialog.DialogPosition.LEFT;
			dialog.actorType = dialog.position == Dialog.DialogPosition.RIGHT ? Dialog.ActorType.ENEMY : Dialog.ActorType.PLAYER;
			SimCharacterDefinition character = FindCharacter(line.character);
			dialog.characterModel = character != null ? new CharacterViewModel(character) : null;
			dialogs.Add(dialog);
		}
		return dialogs;
	}

	// The script names a character by its definition id or by its name.
	static SimCharacterDefinition FindCharacter(string character)
	{
		if (string.IsNullOrEmpty(character))
		{
			return null;
		}

		int id;
		if (int.TryParse(character, out id))
		{
			return GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, id) as SimCharacterDefinition;
		}

		foreach (SimTunableObject tunable in GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Characters).Values)
		{
			if (tunable.name == character)
			{
				return tunable as SimCharacterDefinition;
			}
		}
		return null;
	}
}
