/*
 * Pins this object's local position to enforcedPosition every frame, undoing any other movement.
 */
using UnityEngine;

internal class ForceLocalPosition : MonoBehaviour {

	public Vector3 enforcedPosition = Vector3.zero;

	void Update () {
		if( gameObject.transform.localPosition != enforcedPosition  )
		{
			gameObject.transform.localPosition = enforcedPosition;
		}
	}
}
