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
}
