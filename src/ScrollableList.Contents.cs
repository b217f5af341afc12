using UnityEngine;

public partial class ScrollableList
{
	// Loads new data into the list with the pool and prefabs it was last loaded with.
	public void LoadList(System.Collections.IList data)
	{
		LoadList(data, poolName, prefabName, fillerPrefabName);
	}

	public void UpdateElements()
	{
		UpdateListElements();
	}

	// Shifts a list of count elements, shorter than maxElements, to the middle of the space of maxElements.
	public void CenterOnContents(int count, int maxElements)
	{
		int empty = Mathf.Max(0, maxElements - count);
		Vector3 position = scrollView.transform.localPosition;
		if (displayType == DisplayType.HORIZONTAL)
			position.x += empty * cellWidth * 0.5f;
		else
			position.y -= empty * cellHeight * 0.5f;
		scrollView.transform.localPosition = position;
	}
}
