using System.Collections.Generic;
using Lornetro;
using UnityEngine;

/// <summary>
/// Sits on a character model and holds the costume parts it is dressed in.
/// </summary>
public class BlackcombCharacterCombiner : MonoBehaviour
{
	private readonly List<CharacterPart> parts = new List<CharacterPart>();

	// Dresses the model in the parts named (scriptable objects of the database); a name without an asset is left out.
	public void Combine(string[] partNames)
	{
		parts.Clear();
		if (partNames == null)
		{
			return;
		}
		ScriptableObjectDatabase database = Singleton<ScriptableObjectDatabase>.Instance;
		for (int i = 0; i < partNames.Length; i++)
		{
			CharacterPart part = database == null ? null : database.GetScriptableObjectByName(partNames[i]) as CharacterPart;
			if (part != null)
			{
				parts.Add(part);
			}
		}
	}
}
