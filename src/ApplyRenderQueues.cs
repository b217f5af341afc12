using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ApplyRenderQueues : MonoBehaviour {

	public List<Material> m_materials;
	public int m_renderQueue;
 	private WaitForEndOfFrame waitForFrame=new WaitForEndOfFrame();

	public void UpdateMaterials()
	{
		for (int i = 0; i < m_materials.Count; i++)
		{
			m_materials[i].renderQueue = m_renderQueue;
		}
	}

	void OnEnable()
	{
		UpdateMaterials();
		StartCoroutine(UnityWorkaroundForRenderQueues());//http://forum.unity3d.com/threads/render_queue-lost-on-initialization-sometimes.279463/
	}

	// Workaround for Unity3D bug in builds
	public IEnumerator UnityWorkaroundForRenderQueues()
	{
		int numOfRetries=60;//set it higher if this is not enough frames for the OS to initialize the DirectX/OpenGL implementation
		while(numOfRetries-->0)
		{
			UpdateMaterials();
			yield return waitForFrame;
		}
		waitForFrame = null;
	}

}
