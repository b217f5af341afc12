/*
 * Writes a center point and per-axis inverse distances into every material under a parent whose
 * shader name is in a fixed list. Update gathers the materials when the list is empty or when
 * edit-mode updating is on. It then derives both vectors from this object's position and
 * m_radiusObject's position. It writes them only on the first pass after a gather, or when either
 * vector changes.
 */
using UnityEngine;
using System.Collections.Generic;
using RalneRio;

[ExecuteInEditMode]
public class BlackSphericalFogEditor : MonoBehaviour {
	public GameObject m_radiusObject;
	
	public Transform m_parentTransform;
	
	public bool m_updateInEditMode = false;
	
	/// <summary>
	/// Shader names that FindMaterials compares for exact equality.
	/// </summary>
	static readonly string[] m_shaderNames = new string[] {
		P.bcdef,
		P.ghijk,
		P.klmno,
		P.pqrst,
		P.uvwxy,
		P.zbcde,
		P.fghij
	};
	
	//the things we want to change
	public List<Material> m_materialsToChange = new List<Material>();
	private Vector4 m_last_c = new Vector4();
	private Vector4 m_last_d = new Vector4();
	
	private bool m_firstValuesDone = false;
	
	void Start () {
		// Emptying the list makes the next Update gather the materials again.
		m_materialsToChange.Clear();
	}
	
	void OnEnable () {
		m_materialsToChange.Clear();
	}
	
	private void FindMaterials()
	{
		// Defaults to this object's parent; with no parent nothing is gathered, and Update retries
		// on every frame.
		if (m_parentTransform == null) {
			m_parentTransform = transform.parent;
		}
		
		//find materials
		if (m_parentTransform != null)
		{
			m_materialsToChange.Clear();
			MeshRenderer[] renderers = m_parentTransform.GetComponentsInChildren<MeshRenderer>(true);
			foreach (Renderer r in renderers) {
				foreach (Material m in r.sharedMaterials) {
					for (int i = 0; i < m_shaderNames.Length; i += 1) {
						if (m == null) {
							continue;
						}
						if (m.shader == null) {
							continue;
						}
						// break stops at the first matching name, so each material slot is added
						// once.
						if (m.shader.name == m_shaderNames[i]) {
							m_materialsToChange.Add(m);
							break;
						}
					}
				}
			}
		}
		
	}
	
	void UpdateMaterials()
	{
		for (int i = 0; i < m_materialsToChange.Count; i += 1) {
			if (m_materialsToChange[i] != null) {
				m_materialsToChange[i].SetVector(P.jklmn, m_last_c);
				m_materialsToChange[i].SetVector(P.lmnop, m_last_d);
			}
		}
	}
	
	void Update () {
		//find materials to change if haven't already, or if user wants to keep updating anyway
		if (m_materialsToChange.Count <= 0 || m_updateInEditMode) {
			FindMaterials();
			// Forces the next values to be written even if they equal the last ones.
			m_firstValuesDone = false;
		}
		
		if (m_radiusObject == null || m_materialsToChange == null) {
			return;
		}
		
		Vector3 v = gameObject.transform.position;
		Vector3 center = m_radiusObject.transform.position;
		
		Vector4 dist;
		
		float absFix;
		// Per axis, the value is 1 over the absolute gap, held at 0.5 below 2 units so it never
		// exceeds 0.5 or divides by zero. A gap of 8 gives 0.125, and a gap of 1.5 gives 0.5.
		absFix = center.x - v.x;
		if (absFix < 0) {
			absFix = -absFix;
		}
		if (absFix < 2f) {
			dist.x = 0.5f;
		} else {
			dist.x = 1.0f / absFix;
		}
		absFix = center.y - v.y;
		if (absFix < 0) {
			absFix = -absFix;
		}
		if (absFix < 2f) {
			dist.y = 0.5f;
		} else {
			dist.y = 1.0f / absFix;
		}
		absFix = center.z - v.z;
		if (absFix < 0) {
			absFix = -absFix;
		}
		if (absFix < 2f) {
			dist.z = 0.5f;
		} else {
			dist.z = 1.0f / absFix;
		}
		
		dist.w = 1.0f;
		
		Vector4 center_ = new Vector4();
		// The center sent to the materials is this object's own position, not the radius object's.
		center_.x = v.x;
		center_.y = v.y;
		center_.z = v.z;
		center_.w = 1.0f;
		
		//duplicating the shader variable reads at the start here
		if (m_firstValuesDone == false) {
			m_last_c = center_;
			m_last_d = dist;
			m_firstValuesDone = true;
			UpdateMaterials();
		} else {
			// Unity's Vector4 equality is approximate, so tiny movements do not rewrite the
			// materials.
			if (center_ != m_last_c || dist != m_last_d) {
				m_last_c = center_;
				m_last_d = dist;
				
				UpdateMaterials();
			}
		}
	}
}
