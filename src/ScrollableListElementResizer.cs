/*
 * Sizes a list cell's UIWidget to match the UIWidget on its ScrollableList, in width, height or
 * both. Start looks up the list's widget and starts Resize. Resize waits delayFrames end-of-frame
 * yields, copies the sizes, and then refreshes the anchors of every child widget so they follow
 * the new size even while off screen. Update keeps retrying the lookup while it is null.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(ScrollableListElement))]
[RequireComponent(typeof(UIWidget))]
public class ScrollableListElementResizer : MonoBehaviour
{
	public bool resizeWidth;
	public bool resizeHeight;
	public int delayFrames = 0;
	private int delayFramesRemaining;

	
	ScrollableListElement _scrollableListElement;
	UIWidget _scrollableListWidget;
	UIWidget _selfWidget;
	
	private void Awake() 
	{
		_scrollableListElement = GetComponent<ScrollableListElement>();
		_selfWidget = GetComponent<UIWidget>();

	}
	
	private void Start()
	{
		// The element's ScrollableList must already be assigned when Start runs.
		_scrollableListWidget = _scrollableListElement.ScrollableList.GetComponent<UIWidget>();
		delayFramesRemaining = delayFrames;
		StartCoroutine(Resize());
	}

	public void Update()
	{
		if (_scrollableListWidget == null) {
			_scrollableListWidget = _scrollableListElement.ScrollableList.GetComponent<UIWidget>();
		}
	}

	public IEnumerator Resize()
	{
		// With delayFrames 2 the sizes are copied after two end-of-frame waits; with 0 they are
		// copied at once.
		while( delayFramesRemaining > 0 )
		{
			delayFramesRemaining--;
			yield return new WaitForEndOfFrame();
		}
		
		if ( _scrollableListWidget == null )
		{
			yield return null;
		}

		if ( resizeWidth )
		{
			_selfWidget.width = _scrollableListWidget.width;
		}
		
		if ( resizeHeight )
		{
			_selfWidget.height = _scrollableListWidget.height;
		}

		// Reposition widget anchors ( The UIWidget class only does this when it goes to Draw, which only happens when on screen. )
		UIWidget[] widgets = _selfWidget.GetComponentsInChildren<UIWidget>();
		foreach (var uiWidget in widgets)
		{
			uiWidget.ResetAndUpdateAnchors();
		}
	}
}
