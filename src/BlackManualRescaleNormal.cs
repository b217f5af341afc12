/*
 * Sets a shader float on every material of each skinned and plain mesh renderer under this object,
 * once at Start. The value is one over the world-space length of the renderer's local X axis, so a
 * renderer with effective X scale 2 receives 0.5.
 */
using UnityEngine;

public class BlackManualRescaleNormal : MonoBehaviour
{
	public void Start()
	{
		foreach (SkinnedMeshRenderer skinnedRenderer in GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			for (int i = 0; i < skinnedRenderer.materials.Length; i++)
			{
				skinnedRenderer.materials[i].SetFloat(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7173), 1f / skinnedRenderer.transform.TransformVector(new Vector3(1f, 0f, 0f)).magnitude);
			}
		}

		foreach (MeshRenderer meshRenderer in GetComponentsInChildren<MeshRenderer>())
		{
			for (int i = 0; i < meshRenderer.materials.Length; i++)
			{
				meshRenderer.materials[i].SetFloat(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("\u1A9B᪖᪡᪷ᪧ᪥᪨᪡\u1A8A᪫᪶᪩᪥᪨", 6852), 1f / meshRenderer.transform.TransformVector(new Vector3(1f, 0f, 0f)).magnitude);
			}
		}
	}
}
