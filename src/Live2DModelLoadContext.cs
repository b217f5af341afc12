using System.Collections;
using Lornetro;
using UnityEngine;

// Class: Live2DModelLoadContext
//
// Loads, under a parent, the 2D character models a story's dialogue names; GARLETORLive2DLoader.LOADING_COMPLETE
// is false until it is done. Yielded from a coroutine.
//
public class Live2DModelLoadContext : IEnumerator
{
	private readonly SimDialogueDefinition[] dialogue;
	private readonly Transform parent;
	private int index;

	public Live2DModelLoadContext(SimDialogueDefinition[] dialogue, Transform parent)
	{
		this.dialogue = dialogue ?? new SimDialogueDefinition[0];
		this.parent = parent;
		GARLETORLive2DLoader.LOADING_COMPLETE = false;
	}

	public object Current
	{
		get { return null; }
	}

	// Loads the models of one dialogue line a step.
	public bool MoveNext()
	{
		if (index >= dialogue.Length)
		{
			GARLETORLive2DLoader.LOADING_COMPLETE = true;
			return false;
		}
		foreach (string character in dialogue[index].Characters)
		{
			if (!string.IsNullOrEmpty(character) && parent.Find(character + "_2D") == null)
			{
				GameObject prefab = Resources.Load<GameObject>(character + "_2D");
				if (prefab != null)
				{
					GameObject model = Object.Instantiate(prefab);
					model.name = character + "_2D";
					model.transform.parent = parent;
				}
			}
		}
		index++;
		return true;
	}

	public void Reset()
	{
		index = 0;
	}
}
