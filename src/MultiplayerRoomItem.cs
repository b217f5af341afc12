/*
 * List row that stores a room id and sets text on its label.
 */
using UnityEngine;

public class MultiplayerRoomItem : MonoBehaviour {
	public string RoomId { get; set; }
	public UILabel label;
	
	public void SetLabel(string text)
	{
		label.text = text;
	}
}
