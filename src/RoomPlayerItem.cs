/*
 * List row that stores a player id and sets text on its label.
 */
using UnityEngine;

public class RoomPlayerItem : MonoBehaviour {
	public int PlayerId { get; set; }
	public UILabel label;
	
	public void SetLabel(string text)
	{
		label.text = text;
	}
}
