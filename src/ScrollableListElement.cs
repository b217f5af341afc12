using UnityEngine;


public abstract class ScrollableListElement : MonoBehaviour
{
	public int cellIndex;
	protected ScrollableList scrollableList;
	protected object data;
	
	public ScrollableList ScrollableList
	{
		get
		{
			return scrollableList;
		}
		set
		{
			scrollableList = value;
		}
	}

	public object Data
	{
		get
		{
			return data;
		}
		set
		{
			data = value;
			Configure();
		}
	}

	public void OnDataChanged ()
	{
		Configure();
	}

	/// <summary>
	/// Configure the content of each list element.
	/// </summary>
	public abstract void Configure();

	/// <summary>
	/// Resets the element (called when pulled out of the list and reposted in Pool Manager)
	/// </summary>
	public virtual void Reset()
	{
		data = null;
	}
}
