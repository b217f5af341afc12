// Stand-in for NGUI's UIButtonMessage: on a click, sends its message to the target object (its own object when none is set).
using UnityEngine;

public class UIButtonMessage : MonoBehaviour
{
	public GameObject target;
	public string functionName;

	protected virtual void OnClick()
	{
		(target != null ? target : gameObject).SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
	}
}
