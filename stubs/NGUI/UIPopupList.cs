// Stand-in for NGUI's UIPopupList: a list of choices, each with its data, running onChange when the choice changes.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// No list is ever shown or clicked here; in NGUI, a click opens the popup and picking an entry
/// sets the value.
/// </summary>
public class UIPopupList : UIWidgetContainer
{
	public static UIPopupList current;

	public List<string> items = new List<string>();
	private List<object> itemData = new List<object>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private string mSelectedItem;

	public string value
	{
		get { return mSelectedItem; }
		set
		{
			if (mSelectedItem == value)
			{
				return;
			}
			mSelectedItem = value;
			if (mSelectedItem != null && current == null)
			{
				current = this;
				try
				{
					EventDelegate.Execute(onChange);
				}
				finally
				{
					current = null;
				}
			}
		}
	}

	public object data
	{
		get
		{
			int index = mSelectedItem != null ? items.IndexOf(mSelectedItem) : -1;
			return index > -1 && index < itemData.Count ? itemData[index] : null;
		}
	}

	public void Clear()
	{
		items.Clear();
		itemData.Clear();
	}

	public void AddItem(string text)
	{
		items.Add(text);
		itemData.Add(null);
	}

	public void AddItem(string text, object data)
	{
		items.Add(text);
		itemData.Add(data);
	}

	public static void ResetStaticVariables()
	{
		current = null;
	}
}
