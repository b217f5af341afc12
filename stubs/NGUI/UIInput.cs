// Stand-in for NGUI's UIInput: a text field holding its value and its onSubmit list.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public List<EventDelegate> onSubmit = new List<EventDelegate>();

	private string mValue = "";

	public string value
	{
		get { return mValue; }
		set { mValue = value ?? ""; }
	}

	public static void ResetStaticVariables()
	{
	}
}
