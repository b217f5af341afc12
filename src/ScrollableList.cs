/*
 * Shows a scrolling NGUI list that spawns cells from a PoolManager pool, one per element of an
 * IList, and when recycling is on keeps only a window of cells alive while the panel moves.
 * LoadList stores the pool name, prefab names and data. InitializeList then computes the window
 * size, recycle boundary and pivot offsets before FillList spawns the first cells and two 1x1
 * marker widgets at the first and last cell positions. Each frame Update turns the panel offset
 * into a first-visible index, and UpdateElementsByIndex swaps cells between the two ends of
 * sclElements. DisposeList returns every cell to the pool, and RefreshList rebuilds from the same
 * data.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using System.Linq;

public partial class ScrollableList : MonoBehaviour
{

	/// <summary>
	/// Window size in cells; stays -1 until CalculateVisibleElements runs, which happens only when
	/// recycling is on.
	/// </summary>
	private int visibleElements = -1;
	[SerializeField]
	private int listCacheElements;
	[SerializeField]
	private float cellWidth;
	[SerializeField]
	private float cellHeight;
	[SerializeField]
	private int rowColumnCount;
	[SerializeField]
	private bool recycleElements = true;
	[SerializeField]
	private bool fillEmptySpace;
	/// <summary>
	/// The caller's collection, held by reference, so DisposeList(true) clears the caller's list
	/// too.
	/// </summary>
	protected IList listData;

	protected string poolName;
	protected string prefabName;
	protected string fillerPrefabName;

	/// <summary>
	/// First-visible index last applied to the spawned window; DisposeList resets it to 0 because
	/// the scroll view goes back to its origin.
	/// </summary>
	private int previousCellColumnIndex;
	private int cellColumnIndex;

	/// <summary>
	/// Spawned cells in ascending data index order: forward scrolling drops the first node and
	/// appends, backward scrolling drops the last node and prepends.
	/// </summary>
	protected LinkedList<ScrollableListElement> sclElements = new LinkedList<ScrollableListElement> ();
	/// <summary>
	/// Placeholder cells for the space past the end of the data; they are never recycled, only
	/// despawned by DisposeList.
	/// </summary>
	private LinkedList<ScrollableListElement> fillerElements = new LinkedList<ScrollableListElement>();

	/// <summary>
	/// Panel coordinate at which the first-visible index is 0, set by CalculateRecyclingBoundaries
	/// together with scaler, which is +1 or -1 by scroll direction.
	/// </summary>
	private float recyclePosition;
	private float offsetFromZero;
	private float scaler;

	private float xOffset;
	private float yOffset;

	[HideInInspector]
	public Transform centeredChild;
	[SerializeField]
	private UICenterOnChild centerScript;
	[SerializeField]
	private int minPanelElements = 3;

	// Child transform expects a transform of width 1 and height 1 as reference
	private GameObject startGO; // Used to smooth the panel start angles
	private GameObject endGO; // Used to smooth the panel end angles

	/// <summary>
	/// False while InitializeList rebuilds, true once cells and fillers are spawned.
	/// </summary>
	private bool isInitialized;

	[SerializeField]
	protected UIPanel scrollViewPanel;
	[SerializeField]
	protected UIScrollView scrollView;
	[SerializeField]
	protected Transform itemContainer;

	/// <summary>
	/// Amount of visible elements. It takes into account the cell cache size
	/// </summary>
	public int VisibleElements
	{
		get
		{
			return visibleElements;
		}
	}

	/// <summary>
	/// Returns wether the dimensions of the UIPanel holding the scrollable list have changed.
	/// </summary>
	public bool DimensionsChanged { get; set; }

	public float CellWidth
	{
		get
		{
			return cellWidth;
		}
	}
	public float CellHeight
	{
		get
		{
			return cellHeight;
		}
	}
	public int MinPanelElements
	{
		get
		{
			return minPanelElements;
		}
	}
	public bool IsInitialized
	{
		get
		{
			return isInitialized;
		}
	}

	/// <summary>
	/// Refreshes the list. Recreates it and then updates all the elements in it.
	/// </summary>
	public void RefreshList()
	{
		// Passes false so listData survives and FillList can respawn cells from it.
		DisposeList( false );
		FillList();

		// Ensure the empty list has enough game objects inside it
		if ( fillEmptySpace )
		{
			FillEmptySpace();
		}
	}

	protected void UpdateListElements ()
	{
		if ( sclElements.Count > 0 )
		{
			LinkedListNode<ScrollableListElement> sclElementNode = sclElements.First;
			// Each spawned data cell reconfigures from its current Data; filler cells are not
			// visited.
			do
			{
				sclElementNode.Value.OnDataChanged();
				sclElementNode = sclElementNode.Next;
			} while( sclElementNode != null );
		}
	}

	private void Awake()
	{
		if ( centerScript != null )
		{
			centerScript.enabled = false;
			// After a centering animation ends, it centers again if the target changed in the
			// meantime, then clears the target and disables the script, so centering only runs
			// through CenterOnChild.
			centerScript.onFinished += delegate {
				if( centeredChild != null && centerScript != null && centerScript.centeredObject.transform != centeredChild.transform )
				{
					centerScript.CenterOn( centeredChild );
				}

				centeredChild = null;
				centerScript.enabled = false;
			};
		}
	}

	/// <summary>
	/// Center on the specified element in the list.
	/// </summary>
	public void CenterOnChild ()
	{
		if ( null == centerScript )
		{
			return;
		}
		
		if ( centeredChild == null )
		{
			return;
		}
		
		// Lists with no more than minPanelElements items are not centered.
		if( listData.Count > minPanelElements )
		{
			centerScript.enabled = true;
			centerScript.CenterOn( centeredChild );
		}
	}

	/// <summary>
	/// Initializes the scrollable list with the provided data.
	/// </summary>
	/// <param name="data">
	/// Data in the form of an IList. Each element in the collection will create a ScrollableListElement in the list.
	/// </param>
	/// <param name="prefabName">
	/// The prefab that will be spawned as a ScrollableListElement.
	/// </param>
	public virtual void LoadList(IList data, string poolName, string prefabName, string fillerPrefab = "", bool centerOn = false)
	{
		this.poolName = poolName;
		this.prefabName = prefabName;
		fillerPrefabName = fillerPrefab;

		listData = data;
		InitializeList();

		if ( centerOn )
		{
			CenterOnChild();
		}
	}

	protected void InitializeList()
	{
		// sclElements is emptied here without despawning its cells; Update calls DisposeList
		// before this so those cells go back to the pool first.
		isInitialized = false;
		sclElements.Clear();
		
		if ( recycleElements )
		{
			CalculateVisibleElements();
			CalculateRecyclingBoundaries();
		}
		
		// For centred grids the offsets depend on listData.Count, so they are computed after
		// LoadList assigns listData.
		CalculateOffsets();

		if( null != listData )
		{
			FillList();
		}

		// Ensure the empty list has enough game objects inside it
		if ( fillEmptySpace )
		{
			FillEmptySpace();
		}

		isInitialized = true;
    }

	/// <summary>
	/// Popualtes the list with visible elements.
	/// </summary>
	protected virtual void FillList()
	{
		// Shadows the field. With recycling it spawns min(Count, window), e.g. 20 items and a
		// window of 8 spawns indices 0 to 7; without recycling it spawns every item.
		int visibleElements = 0;
		if ( ( listData != null ) && ( listData.Count > 0 ) )
		{
			visibleElements = recycleElements ?
				                Mathf.Min(listData.Count, this.visibleElements) :
								listData.Count;
		}

		for (int i = 0; i < visibleElements; ++i)
        {
			AddElementToList(i);
		}
		
		if ( ( listData != null ) && ( listData.Count > 0 ) )
		{
			// Markers at the first and last data positions make the container's extents span the
			// whole list, even though only a window of cells is spawned.
			AddSmootherGameObjects( GetPositionForIndex( 0 ), GetPositionForIndex( listData.Count - 1 ) );
		}
		else
		{
			AddSmootherGameObjects( Vector2.zero, Vector2.zero );;
		}
	}

	protected virtual void FillEmptySpace ()
	{
		// Fillers run from the end of the data up to the partly visible cell count, e.g. 1 item in
		// a 250-wide view of 100-wide cells gives ceil 3, so fillers at indices 1 and 2; with more
		// data than that, none are added.
		int startIndex = (listData != null) ? listData.Count : 0;
		int endIndex = GetVisibleElementCount( true );

		for( int i = startIndex; i < endIndex; i++ )
		{
			AddFillerElementToList( i );
        }
    }
	
	private void AddSmootherGameObjects(Vector2 startGOPosition, Vector2 endGOPosition)
	{
		// Each marker is created once and reused; later calls only move it.
		if ( null == startGO )
		{
            startGO = new GameObject("StartGO");
            UIWidget uiWgStart = startGO.AddComponent<UIWidget>();
			startGO.transform.parent = itemContainer;
			startGO.transform.localScale = Vector3.one;
			uiWgStart.SetDimensions( 1, 1 );
			uiWgStart.pivot = GetPivotPoint();
			startGO.layer = LayerMask.NameToLayer( "2D UI" );
		}
		
		if ( null == endGO )
		{
            endGO = new GameObject("EndGO");
            UIWidget uiWgEnd = endGO.AddComponent<UIWidget>();
			endGO.transform.parent = itemContainer;
			uiWgEnd.SetDimensions( 1, 1 );
			endGO.transform.localScale = Vector3.one;
			uiWgEnd.pivot = GetPivotPoint();
			endGO.layer = LayerMask.NameToLayer( "2D UI" );
		}
		
		startGO.transform.localPosition = startGOPosition;
		endGO.transform.localPosition = endGOPosition;
	}
	
	private UIWidget.Pivot GetPivotPoint()
	{
		// The cast relies on CellPivotPoints values matching UIWidget.Pivot values one to one.
		return (UIWidget.Pivot)cellsPivotPoint;
	}

	/// <summary>
	/// Updates automatic recylce mechanism.
	/// </summary>
	private void Update()
	{
		// This regenerates the list with a new cellCacheSize. Should not happen 99% of the time.
		if ( recycleElements )
		{
			if ( DimensionsChanged )
			{
				// DimensionsChanged is set from outside. The list is rebuilt only when the window
				// size actually changes, and only once LoadList has supplied a pool name.
				DimensionsChanged = false;
				
				int prevVisibilityValue = visibleElements;
				
				CalculateVisibleElements();
				
				if ( visibleElements != prevVisibilityValue )
				{
					if (poolName != null) {
						DisposeList(false);
						InitializeList();
					}
				}
			}
			
			CalculateDisplacement();
		}
	}

	private void CalculateDisplacement()
	{
		if ( displayType == DisplayType.HORIZONTAL )
		{
			offsetFromZero = recyclePosition - scrollViewPanel.transform.localPosition.x;
			// Example: cache 2, cellWidth 100 and positive direction give recyclePosition -100; a
			// panel x of -350 gives an offset of 250, floor(2.5) = 2 columns, times rowColumnCount
			// 1 gives index 2.
			cellColumnIndex = Mathf.FloorToInt( offsetFromZero / cellWidth * scaler) * rowColumnCount;
		}
		else
		{
			offsetFromZero = recyclePosition - scrollViewPanel.transform.localPosition.y;
			cellColumnIndex = Mathf.FloorToInt( offsetFromZero / cellHeight * scaler ) * rowColumnCount;
		}
		
		if ( cellColumnIndex != previousCellColumnIndex )
		{
			// Pulling past the start gives a negative index, which is clamped so the window stays
			// at index 0.
			if ( cellColumnIndex < 0 )
			{
				cellColumnIndex = 0;
			}
			
			UpdateElementsByIndex( cellColumnIndex, previousCellColumnIndex );
			previousCellColumnIndex = cellColumnIndex;
		}
	}

	private void CalculateVisibleElements()
	{
		if ( displayType == DisplayType.HORIZONTAL )
		{
			// Whole cells covering the view, plus the cache, plus one for a partly shown cell,
			// times the cells per column or row; e.g. view 500, cell 100, cache 2, count 1 gives
			// (5+2+1)*1 = 8.
			visibleElements = ( Mathf.CeilToInt( scrollViewPanel.GetViewSize().x / cellWidth ) + listCacheElements + 1 ) * rowColumnCount;
		}
		else
		{
			visibleElements = ( Mathf.CeilToInt( scrollViewPanel.GetViewSize().y / cellHeight ) + listCacheElements + 1 ) * rowColumnCount;
		}
	}

	private int GetVisibleElementCount( bool considerPartiallyVisible = false )
	{
		int fullyVisibleElements = 0;

		Func<float, int> criteria;
		// Ceil counts a partly shown cell, floor counts only whole ones; 250 over 100 gives 3 or
		// 2.
		if( considerPartiallyVisible )
		{
			criteria = Mathf.CeilToInt;
		}
		else
		{
			criteria = Mathf.FloorToInt;
		}

		if ( displayType == DisplayType.HORIZONTAL )
		{
			fullyVisibleElements = criteria( scrollViewPanel.GetViewSize().x / cellWidth ) * rowColumnCount;
		}
		else
		{
			fullyVisibleElements = criteria( scrollViewPanel.GetViewSize().y / cellHeight ) * rowColumnCount;
		}

		return fullyVisibleElements;
	}

	private void CalculateRecyclingBoundaries()
	{
		if ( displayType == DisplayType.HORIZONTAL )
		{
			scaler = ( direction == Direction.POSITIVE ) ? 1 : -1;
			// With a cache of 1 the boundary is 0; each cached cell beyond the first moves it by
			// one cell width, with its sign set by scaler.
			recyclePosition =-( cellWidth * ( listCacheElements - 1 ) ) * scaler;
		}
		else
		{
			scaler = ( direction == Direction.POSITIVE ) ? 1 : -1;
			recyclePosition =-( cellHeight * ( listCacheElements - 1 ) ) * scaler;
		}
	}

	public virtual void DisposeList( bool clearData = true )
	{
		scrollView.ResetPosition();
		while( sclElements.Count > 0 )
		{
			// Each cell is Reset and despawned before its node is removed, so pooled cells carry
			// no stale Data.
			DespawnListElement( sclElements.First );
			sclElements.RemoveFirst();
		}
		
		while( fillerElements.Count > 0 )
		{
			DespawnListElement( fillerElements.First );
			fillerElements.RemoveFirst();
		}

		if( null != listData && clearData )
		{
			listData.Clear();
		}

		// Returns the scroll view to its origin, which matches previousCellColumnIndex being set
		// to 0 below.
		scrollView.transform.localPosition = Vector3.zero;
		previousCellColumnIndex = 0;
	}
	
	private bool AddElementToList(int index, bool positive = false)
	{
		// Indices past the data are ignored and return false, so no cell is spawned beyond the
		// last item.
		if( null != listData && index < listData.Count)
		{
			// This is how to initialize a SclElement
			ScrollableListElement scl = InitializeCell (index, prefabName);
			
			if( positive )
			{
				// Prepending is used when scrolling back, which keeps sclElements in index order.
				sclElements.AddFirst( scl );
			}
			else
			{
				sclElements.AddLast( scl );
			}
			return true;
		}
		
		return false;
	}
	
	private void AddFillerElementToList(int index)
	{
		// Falls back to the main prefab when no filler prefab was given.
		string fillerPrefab = !string.IsNullOrEmpty( fillerPrefabName ) ? fillerPrefabName : prefabName;
		ScrollableListElement scl = InitializeCell (index, fillerPrefab);
		fillerElements.AddFirst( scl );
	}

	protected virtual ScrollableListElement InitializeCell(int index)
	{
		return InitializeCell( index, prefabName );
	}
	
	private ScrollableListElement InitializeCell(int index, string prefabName)
	{
		ScrollableListElement scl = SpawnListElement(prefabName);
		// Assigning Data below calls Configure, so the cell is already placed and linked to this
		// list when it configures; filler indices past the data get no Data and no Configure call.
		scl.transform.localPosition = GetPositionForIndex(index);
		
		scl.ScrollableList = this;

		if ( listData != null && listData.Count > index )
		{
			scl.Data = listData[ index ];
		}

		return scl;
	}

	protected virtual void ConfigureCell(ScrollableListElement scle)
	{
		scle.Configure ();
	}

	private bool RemoveElementFromList(int index, bool positive = false)
	{
		// When the data ends inside the window, forward steps remove without adding and backward
		// steps add without removing, so the window shrinks and regrows at the tail.
		if( null != listData && index < listData.Count )
		{
			if (positive) {
				DespawnListElement (sclElements.Last);
				sclElements.RemoveLast ();
			} else {
				DespawnListElement (sclElements.First);
				sclElements.RemoveFirst ();
			}
			return true;
		}
		
		return false;
	}
	
	protected ScrollableListElement SpawnListElement( string prefabName )
	{
		// The pool is looked up by name on every spawn, and the cell is parented to itemContainer
		// with its scale reset to one.
		Transform element = PoolManager.Pools[poolName].Spawn(prefabName, itemContainer);

		element.localScale = Vector3.one;

		return element.GetComponent< ScrollableListElement >();
	}

	private void DespawnListElement( LinkedListNode< ScrollableListElement > sclNode )
	{
		sclNode.Value.Reset();
		PoolManager.Pools[poolName].Despawn( sclNode.Value.transform );
	}
	
	private void UpdateElementsByIndex(int colIndex, int prevColIndex)
	{
		if (colIndex > prevColIndex)
		{
			// Each step recycles one cell: moving from 0 to 2 with a window of 8 drops cells 0 and
			// 1 and spawns 8 and 9.
			for (int i = prevColIndex; i < colIndex; i++)
			{
				RemoveElementFromList(i);
				AddElementToList(i + visibleElements);
			}
		}
		else if (colIndex < prevColIndex)
		{
			// Walks downward so each prepended cell is lower than the current first: moving from 2
			// to 0 with a window of 8 drops 9 then 8 and adds 1 then 0.
			for (int i = prevColIndex - 1; i >= colIndex; i--)
			{
				RemoveElementFromList(i + visibleElements, true);
				AddElementToList(i, true);
			}
		}
	}
	
	protected Vector2 GetPositionForIndex(int index)
	{
		switch (direction)
		{
			case Direction.POSITIVE:
				return GetPositionPositive(index);
				
			case Direction.NEGATIVE:
				return GetPositionNegative(index);
				
			default:
				// Any other direction value places the cell at the origin.
				return Vector2.zero;
		}
	}
	
	private Vector2 GetPositionPositive(int index)
	{
		float x = 0;
		float y = 0;
		
		if ( displayType == DisplayType.HORIZONTAL )
		{
			// Scrolling like this |:::|:::|:
			if (rowColumnCount != 0)
			{
				// Columns advance along x and cells in a column stack downward; with
				// rowColumnCount 2, index 5 lands in column 2, row 1.
				x = cellWidth * (index / rowColumnCount) + xOffset;
				y = -cellHeight * (index % rowColumnCount) + yOffset;
			}
			else
			{
				x = cellWidth * index + xOffset;
				y = yOffset;
			}
		}
		else
		{
			// Scrolling like this:
			// --------
			// --------
			// --------
			if (rowColumnCount != 0)
			{
				x = cellWidth * (index % rowColumnCount) + xOffset;
				// Cells fill a row along x and rows advance along positive y.
				y = cellHeight * (index / rowColumnCount) + yOffset;
			}
			else
			{
				x = xOffset;
				y = cellHeight * (index) ;
			}
				
		}
		
		return new Vector2(x, y);
	}
	
	private Vector2 GetPositionNegative(int index)
	{
		float x = 0;
		float y = 0;
		
		if (displayType == DisplayType.HORIZONTAL)
		{
			// Scrolling like this :::|:::|: <
			if (rowColumnCount != 0)
			{
				// Same grid as the positive case, with columns advancing toward negative x.
				x = -cellWidth * (index / rowColumnCount) + xOffset;
				y = -cellHeight * (index % rowColumnCount) + yOffset;
			}
			else 
			{
				x = -cellWidth * index - xOffset;
				y = yOffset;
			}
		}
		else
		{
			// Scrolling like this
			// v  ----
			// |  ----
			// |  ----
			if (rowColumnCount != 0)
			{
				x = cellWidth * (index % rowColumnCount) + xOffset;
				// Rows advance toward negative y.
				y = -cellHeight * (index / rowColumnCount) + yOffset;
			}
			else
			{
				x = xOffset;
				y = -cellHeight * index + yOffset;
			}

		}
		
		return new Vector2(x, y);
	}
	
	private void CalculateOffsets()
	{
		// Cell pivot points
		xOffset = 0;
		
		if ( cellsPivotPoint == CellPivotPoints.BOTTOM_CENTER ||
		    cellsPivotPoint == CellPivotPoints.MIDDLE_CENTER ||
		    cellsPivotPoint == CellPivotPoints.TOP_CENTER)
		{
			// Centre pivots shift cells left by half a width and right pivots shift them right by
			// half; bottom pivots shift them down a full height and middle pivots half a height.
			xOffset = -cellWidth / 2;
		}
		
		if ( cellsPivotPoint == CellPivotPoints.BOTTOM_RIGHT ||
		    cellsPivotPoint == CellPivotPoints.MIDDLE_RIGHT ||
		    cellsPivotPoint == CellPivotPoints.TOP_RIGHT)
		{
			xOffset = cellWidth / 2;
		}
		
		yOffset = 0;
		
		if ( cellsPivotPoint == CellPivotPoints.BOTTOM_LEFT ||
		    cellsPivotPoint == CellPivotPoints.BOTTOM_CENTER ||
		    cellsPivotPoint == CellPivotPoints.BOTTOM_RIGHT )
		{
			yOffset = -cellHeight;
		}
		
		if ( cellsPivotPoint == CellPivotPoints.MIDDLE_LEFT ||
		    cellsPivotPoint == CellPivotPoints.MIDDLE_CENTER ||
		    cellsPivotPoint == CellPivotPoints.MIDDLE_RIGHT )
		{
			yOffset = -cellHeight / 2;
		}
		
		// Grid pivot points
		if(		gridPivotPoint == GridPivotPoints.BOTTOM_CENTER ||
		   		gridPivotPoint == GridPivotPoints.MIDDLE_CENTER ||
		   		gridPivotPoint == GridPivotPoints.TOP_CENTER )
		{
			// A centred grid shifts by half the span of the data; e.g. 5 items of width 100 add
			// -200 to the cell offset.
			xOffset += -( ( ( listData != null ? listData.Count : 0 ) - 1 ) / 2f ) * cellWidth;
		}
	}
	
	public ScrollableListElement GetFirstElement()
	{
		// Returns null when no cells are spawned.
		return sclElements.First != null ? sclElements.First.Value : null;
	}

	public ScrollableListElement GetLastElement()
	{
		return sclElements.Last != null ? sclElements.Last.Value : null;
	}

	public void EnableScroll( bool? enable = null )
	{
		if( enable == null )
		{
			// Passing null toggles the scroll view's enabled state.
			scrollView.enabled = !scrollView.enabled;
		}else{
			scrollView.enabled = enable.Value;
		}
	}

	public void Reposition()
	{
		scrollView.ResetPosition();
	}

	public void ResetClippingPosition()
	{	
		if (NGUITools.GetActive(scrollView)) {
			scrollView.InvalidateBounds();
			
			// Drags the view to the content pivot, with y inverted, calling SetDragAmount once for
			// each value of its last argument.
			Vector2 pivotOffset = NGUIMath.GetPivotOffset(scrollView.contentPivot);
			scrollView.SetDragAmount( pivotOffset.x, 1f - pivotOffset.y, false );
			scrollView.SetDragAmount( pivotOffset.x, 1f - pivotOffset.y, true );
	    }
	}
}
