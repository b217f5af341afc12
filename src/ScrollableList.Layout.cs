using System.Collections;
using UnityEngine;

public partial class ScrollableList
{
	public enum DisplayType
	{
		HORIZONTAL,
		VERTICAL,
	}

	public enum Direction
	{
		POSITIVE,
		NEGATIVE,
	}

	// In the order of UIWidget.Pivot, which a cell pivot is cast to.
	public enum CellPivotPoints
	{
		TOP_LEFT,
		TOP_CENTER,
		TOP_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
	}

	public enum GridPivotPoints
	{
		TOP_LEFT,
		TOP_CENTER,
		TOP_RIGHT,
		MIDDLE_LEFT,
		MIDDLE_CENTER,
		MIDDLE_RIGHT,
		BOTTOM_LEFT,
		BOTTOM_CENTER,
		BOTTOM_RIGHT,
	}

	[SerializeField]
	private DisplayType displayType = DisplayType.HORIZONTAL;
	[SerializeField]
	private Direction direction = Direction.POSITIVE;
	[SerializeField]
	private CellPivotPoints cellsPivotPoint = CellPivotPoints.MIDDLE_CENTER;
	[SerializeField]
	private GridPivotPoints gridPivotPoint = GridPivotPoints.MIDDLE_LEFT;

	// The pool of the lists that are given only their element prefab.
	public const string DEFAULT_POOL_NAME = "UI_Pool";

	public void LoadList(IList data, string prefabName)
	{
		LoadList(data, DEFAULT_POOL_NAME, prefabName);
	}
}
