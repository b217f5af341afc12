/*
 * Gives a renderer an extra generated material and keeps it fed with the scene light's direction.
 * On the first render, the component registers with the scene's BlackShaderManager. AddMaterials
 * then turns off the renderer's own shadow casting, appends the generated material when shadows
 * are allowed, and adjusts stencil settings on the character materials supplied through
 * SetCharacterMaterial and SetCharacterMaterials. Each later render writes the light vector into
 * the added material. Disabling, destroying or the manager's release calls RemoveAddedMaterials,
 * which unregisters, restores the casting mode and returns the renderer to one material.
 */
using System;
using UnityEngine;
using RalneRio;
using UnityEngine.Rendering;

public class BlackShadowCaster : MonoBehaviour
{
	private bool m_ingame = true;
	
	private bool m_isxlarge;
	
	/// <summary>
	/// Set once AddMaterials has run on a renderer; RemoveAddedMaterials clears it, so the step
	/// runs again after re-enabling.
	/// </summary>
	private bool m_materialStepRan = false;
	private bool m_materialAdded = false;
	
	private Material m_mat;
	private Light m_light;
	private BlackShaderManager m_registeredShaderManager;

	private int m_lightinfoID = -1;

	private bool m_shadowEnabled;

	private bool m_characterMaterialFixed;

	private bool m_characterShadowsDisabled;

	private Material m_characterMaterial;
	private Material[] m_characterMaterials;

	private ShadowCastingMode m_originalCastingMode = ShadowCastingMode.On;
	
	private void RegisterWithShaderManager()
	{
		// If no manager exists yet, the field stays null and the search repeats on the next
		// render.
		if (m_registeredShaderManager == null)
		{
			BlackShaderManager manager = GameObject.FindObjectOfType(typeof(BlackShaderManager)) as BlackShaderManager;
			if (manager != null)
			{
				manager.RegisterShadowCaster(this, m_mat);
				// Read here because OnWillRenderObject registers first, so the flag is known
				// before AddMaterials decides whether to add the material.
				m_characterShadowsDisabled = manager.m_disableCharacterShadows;
			}
			m_registeredShaderManager = manager;
		}
	}
	
	private void UnRegisterWithShaderManager()
	{
		if (m_registeredShaderManager != null)
		{
			m_registeredShaderManager.RemoveShadowCaster(this, m_mat);
			m_light = null;
			m_registeredShaderManager = null;
		}
	}

	private void DisableStencil(Material mat) {
		mat.SetInt(P.ijkl, 0);
		mat.SetInt(P.mnopq, 0);
		mat.SetInt(P.rstuv, 0);
	}

	private void FixCharacterMaterial() {
		if (m_isxlarge && m_characterMaterials != null) {
			for (int i = 0; i < m_characterMaterials.Length; i += 1) {
				Material mat = m_characterMaterials[i];
				if (mat.HasProperty(P.wxyz) && mat.HasProperty(P.abcde)) {
					DisableStencil(mat);
				}
			}
		}

		// Expects SetCharacterMaterial to have supplied a material; only materials with a render
		// queue below 2500 are changed.
		if (m_characterMaterial.renderQueue < 2500) {
			if (m_shadowEnabled && !m_characterShadowsDisabled) {
				m_characterMaterial.SetInt(P.fghijk, (int)CompareFunction.Always);
				m_characterMaterial.SetInt(P.lmnopq, 2);
				if (!m_ingame) {
					m_characterMaterial.SetInt(P.rstuvw, 2);
				} else {
						m_characterMaterial.SetInt(P.xyzab, 1);
					}
			} else {
				DisableStencil(m_characterMaterial);
			}
		}

		m_characterMaterialFixed = true;
		// The fixed flag is never reset, so this adjustment runs once per component.
		m_characterMaterial = null;
	}

	private void AddMaterials()
	{
		Renderer renderer = gameObject.GetComponent<Renderer>();
		if (renderer != null && !m_materialStepRan)
		{
			m_materialStepRan = true;
			m_materialAdded = false;

			m_originalCastingMode = renderer.shadowCastingMode;
			renderer.shadowCastingMode = ShadowCastingMode.Off;

			// Shadows need three things: the current quality level's name must differ from
			// P.cdefg, the renderer must originally cast shadows, and the large flag must be off.
			m_shadowEnabled = QualitySettings.names[QualitySettings.GetQualityLevel()] != P.cdefg && m_originalCastingMode == ShadowCastingMode.On && !m_isxlarge;
			if (!m_characterShadowsDisabled && m_shadowEnabled)
			{
				m_mat = new Material(Shader.Find(P.hijkl));
				if (m_ingame) {
					m_mat.SetInt(P.mnopq, (int)StencilOp.Invert);
					m_mat.SetInt(P.rstuv, 2);
					m_mat.SetInt(P.wxyza, 1);
				} else {
					m_mat.SetInt(P.bcdef, (int)StencilOp.IncrementSaturate);
					m_mat.SetInt(P.ghijk, (int)StencilOp.IncrementWrap);
					m_mat.SetInt(P.lmnop, 2);
				}

				// Keeps only the renderer's first material and places the generated one second;
				// any further materials are dropped.
				Material[] mats = new Material[2];
				mats[0] = renderer.materials[0];
				mats[1] = m_mat;
				renderer.materials = mats;
				m_lightinfoID = Shader.PropertyToID(P.qrstu);
				
				m_materialAdded = true;
			}
		}

		if (!m_characterMaterialFixed) {
			FixCharacterMaterial();
		}
	}
	
	private void RemoveAddedMaterials()
	{
		try {
			UnRegisterWithShaderManager();
		} catch (Exception e) {
			throw new Exception(P.vwxyz);
		}
		Renderer renderer = null;
		
		try {
			if (gameObject != null) {
				renderer = gameObject.GetComponent<Renderer>();
			}
			
			if (renderer != null && m_materialStepRan)
			{
				renderer.shadowCastingMode = m_originalCastingMode;
				// Shrinks back only when exactly two materials remain, which is the layout
				// AddMaterials built.
				if (m_materialAdded && renderer.sharedMaterials.Length == 2)
				{
					Material[] mats = new Material[1];
					mats[0] = renderer.materials[0];
					renderer.materials = mats;
					m_materialAdded = false;
					
					GameObject.Destroy(m_mat);
					m_mat = null;
				}
				m_materialStepRan = false;
			}
		} catch (Exception e)
		{
			string msg = "P.abcdf" + gameObject + P.ghijk + renderer + P.lmnopq + this + P.rstuv + m_mat + P.wxyza + m_materialStepRan + P.bcdef + m_materialAdded;
			throw new Exception(msg);
		}
	}

	public void SetCharacterMaterial(Material m) {
		m_characterMaterial = m;
	}

	public void SetCharacterMaterials(Material[] m) {
		m_characterMaterials = m;
	}

	/// <summary>
	/// Takes effect only before AddMaterials and FixCharacterMaterial run, since both read these
	/// flags during that first step.
	/// </summary>
	public void SetInGame(bool ingame, bool isxlarge) {
		m_ingame = ingame;

		m_isxlarge = isxlarge;
	}
	
	public void RefreshLight(Light l)
	{
		// Null is ignored so the caster keeps its last light; only UnRegisterWithShaderManager
		// clears it.
		if (l != null)
		{
			m_light = l;
		}
	}
	
	public void OnDestroy()
	{
		RemoveAddedMaterials();
	}
	
	public void OnDisable()
	{
		RemoveAddedMaterials();
	}
	
	public void ShaderManagerReleased()
	{
		RemoveAddedMaterials();
	}

	public void OnWillRenderObject()
	{
		RegisterWithShaderManager();

		if (!m_materialStepRan) {
			AddMaterials();
		}
		
		// m_light == false uses Unity's object-to-bool test, so a destroyed light also stops the
		// update.
		if (m_registeredShaderManager == null || !m_materialStepRan || m_light == false || m_materialAdded == false) {
			return;
		}

		Vector3 lightvector = m_light.transform.forward;
		Vector4 lightvectnorm = lightvector.normalized;
		
		// w is -1 divided by the y component; a forward of (0,-0.6,0.8) gives (0,-0.6,0.8,1.667).
		m_mat.SetVector(m_lightinfoID, new Vector4(lightvectnorm.x, lightvectnorm.y, lightvectnorm.z, -1f/lightvectnorm.y));
	}
}
