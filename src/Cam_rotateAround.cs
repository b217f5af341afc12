/*
 * While EnablingCamera is active and enabled, orbits this transform about world up around the
 * target's position plus the parent's local position, at speed degrees scaled by
 * TimeKeeper.VFX.deltaTime.
 */
using UnityEngine;
using GARLETOR;

public class Cam_rotateAround : MonoBehaviour {
	public GameObject target;
	public float speed;
	public Camera EnablingCamera;
	
	// Update is called once per frame
	void Update ()
	{
		if ( EnablingCamera.isActiveAndEnabled && target != null )
			transform.RotateAround( transform.parent.transform.localPosition + target.transform.position , Vector3.up, speed * TimeKeeper.VFX.deltaTime);
	}
}
