using System.Collections.Generic;
using UnityEngine;


public class VisualObject : MonoBehaviour
{
	//corresponding sim object's reference
	protected BlackSimObject _simObject;

	public Transform slotTransform;

	public Vector3 hideOffset;
	
	private void Start()
	{

	}

	private void Update()
	{

	}

	public virtual void SetSimObject(BlackSimObject simObject)
	{
		_simObject = simObject;
	}
	
	public BlackSimObject GetSimObject()
	{
		return _simObject;
	}

	public Dictionary<string, List<GARLETOR.VFXEventListener>> vfxEventListenerByName = new Dictionary<string, List<GARLETOR.VFXEventListener>>();

	public override string ToString()
	{
		return string.Format(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("⒳Ⓘ⒁⒛⒝⒉⒄⒧⒊⒂⒍⒋⒜⒵Ⓢ⒛⒁⒅⒡⒌ⓕ⒓ⓘ⒕", 9448), _simObject.GetObjectId());
	}

	// Flags, so that callers can ask for several states at once.
	public enum VisualState
	{
		None = 0,
		Idle = 1,
		Animating = 2,
		MoveForward = 4,
		MoveBack = 8,
		Dying = 16,
		Dead = 32,
		Reviving = 64,
	}

	public VisualState CurrentVisualState { get; protected set; }

	// The id of the sim object shown, -1 while none is set.
	public int ObjectId
	{
		get { return _simObject != null ? _simObject.GetObjectId() : -1; }
	}
}
