/*
 * Keeps a scene's matching materials in step with one directional light and a set of named custom
 * parameters. Materials enter matList through AddMaterials, which scans a hierarchy's renderers
 * and matches shaders by exact name or by substring, and through RegisterShadowCaster.
 * UpdateAllMaterials then writes the light's reversed forward direction, the light's color and
 * each custom parameter into them. Registered BlackShadowCaster components are told of light
 * changes through RefreshLight, and are told to undo their own material changes when the manager
 * is disabled or destroyed. A material is skipped for a property only when it came from an object
 * in excludeFromUpdates and that property's name is also in whatToExclude.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using RalneRio;

//One Manager Component per scene. Sets dirlight and color of all materials with support for the "custom materials" dirlight parameter.
[ExecuteInEditMode]
public class BlackShaderManager : MonoBehaviour
{
	//direction light - if not set, will find the first casting shadow light in the scene
	public GameObject m_dirLight;
	/// <summary>
	/// Copied from the light in SetDirLight, but the update methods read the color from the light
	/// component instead of this field.
	/// </summary>
	public Color m_dirLightColor;
	public bool m_alwaysUpdate;
	/// <summary>
	/// When set, SetDirLight turns shadows off on the chosen light; otherwise it forces hard
	/// shadows.
	/// </summary>
	public bool m_disableShadowMapping = false;
	public bool m_disableCharacterShadows = false;

	public List<MaterialParameter> customParameters = new List<MaterialParameter>();
	/// <summary>
	/// Exact shader names accepted by AddMaterials and UpdateExternalMaterial; a material also
	/// passes if its shader name contains a non-empty wildCard.
	/// </summary>
	public List<string> shaderNames = new List<string>();
	public string wildCard = "";
	public List<GameObject> excludeFromUpdates = new List<GameObject>();
	/// <summary>
	/// Property names withheld only from materials in excludeList; any material outside excludeList
	/// gets every property.
	/// </summary>
	public List<string> whatToExclude = new List<string>();
	
	/// <summary>
	/// Materials written by UpdateAllMaterials; nothing checks for duplicates, so a material added
	/// twice is written twice.
	/// </summary>
	private List<Material> matList = new List<Material>();
	/// <summary>
	/// Filled by AddMaterials with materials found on renderers whose game object is listed in
	/// excludeFromUpdates; Initialize does not empty it.
	/// </summary>
	private HashSet<Material> excludeList = new HashSet<Material>();
	
	private List<BlackShadowCaster> m_casters = new List<BlackShadowCaster>();
	public bool m_findShadowCaster = true;

	/// <summary>
	/// Only forgets the light if it is the current one, then passes null to each caster, and
	/// casters keep their previous light because RefreshLight ignores null.
	/// </summary>
	public void ClearDirLight(Light light)
	{
		if (light != null && m_dirLight == light.gameObject)
		{
			m_dirLight = null;
			RefreshCasterLights();
		}
	}

	private void Start()
	{
		if (m_findShadowCaster == true)
		{
			// Picks the first active directional light with shadows, in whatever order
			// FindObjectsOfType returns them.
			Light[] list = (Light[])FindObjectsOfType(typeof(Light));
			foreach (Light item in list) {
				if (item.gameObject.activeSelf == true && item.type == LightType.Directional && item.shadows != LightShadows.None) {
					SetDirLight(item);
					break;
				}
			}
		}
		m_alwaysUpdate = false;
	}
	
	public void OnDisable()
	{
		InvalidateCasterRegistrations();
	}
	
	public void OnDestroy()
	{
		InvalidateCasterRegistrations();
	}

	private void InvalidateCasterRegistrations()
	{
		// Walks backwards because ShaderManagerReleased leads through UnRegisterWithShaderManager
		// to RemoveShadowCaster, which removes that caster from m_casters during the loop.
		for (int i = m_casters.Count - 1; i >= 0; i -= 1)
		{
			m_casters[i].ShaderManagerReleased();
		}
	}
	
	private void RefreshCasterLights()
	{
		for (int i = 0; i < m_casters.Count; i += 1)
		{
			if (m_dirLight == null)
			{
				m_casters[i].RefreshLight(null);
			}
			else
			{
				m_casters[i].RefreshLight(m_dirLight.GetComponent<Light>());
			}
		}
	}
	
	public void SetDirLight(Light light)
	{
		m_dirLight = light.gameObject;
		m_dirLightColor = light.color;
		
		RefreshCasterLights();
		
		// The light's shadow mode is overwritten either way, so choosing a light always changes
		// its shadow setting.
		if (m_disableShadowMapping)
		{
			light.shadows = LightShadows.None;
		}
		else
		{
			light.shadows = LightShadows.Hard;
		}
	}
	
	public void UpdateExternalMaterial(Material mat)
	{
		bool wildC = string.IsNullOrEmpty(wildCard) == false;
		if (mat != null && mat.shader != null && mat.shader.name != null) {
			// && binds tighter than ||, so this reads as (wildcard set and contained in the shader
			// name) or (shader name listed exactly).
			if (wildC && mat.shader.name.Contains(wildCard) == true || shaderNames.Contains(mat.shader.name)) {
				if (m_dirLight != null) {
					if (mat.HasProperty(P.abcd)) {
						// Writes unless both are true: the material is excluded and this
						// property's name is in whatToExclude.
						if (excludeList.Contains(mat) == false || whatToExclude.Contains(P.defg) == false) {
							// Stores the direction pointing toward the light; a forward of (0,0,1)
							// is written as (0,0,-1).
							mat.SetVector(P.hijk, -m_dirLight.transform.forward.normalized);
						}
					}
					if (mat.HasProperty(P.lmnop)) {
						if (excludeList.Contains(mat) == false || whatToExclude.Contains(P.qrstu) == false) {
							mat.SetVector(P.vwxyz, m_dirLight.GetComponent<Light>().color);
						}
					}
				}
				// Custom parameters are applied even when no directional light is set.
				UpdateCustomParameters(mat);
			}
		}
	}

	public void UpdateAllMaterials()
	{
		for (int i = 0; i < matList.Count; i++) {
			Material mat = matList[i];
			if (mat != null) {
				if (m_dirLight != null) {
					if (mat.HasProperty(P.rstuv)) {
						if (excludeList.Contains(mat) == false || whatToExclude.Contains(P.zabcd) == false) {
							mat.SetVector(P.efghi, -m_dirLight.transform.forward.normalized);
						}
					}
					if (mat.HasProperty(P.jklmn)) {
						if (excludeList.Contains(mat) == false || whatToExclude.Contains(P.opqrs) == false) {
							mat.SetVector(P.tuvwx, m_dirLight.GetComponent<Light>().color);
						}
					}
				}
				UpdateCustomParameters(mat);
			}
		}
	}
	
	public void UpdateCustomParameters(Material mat)
	{
		for (int i = 0; i < customParameters.Count; i += 1) {
			if (excludeList.Contains(mat) == false || whatToExclude.Contains(customParameters[i].name) == false) {
				customParameters[i].UpdateMaterial(mat);
			}
		}
	}
	
	public void SetCustomMaterialParameter(string paramName, object value)
	{
		// The first parameter with a matching name wins, and an unknown name is ignored. The value
		// must unbox to the exact type for the parameter's kind, so a boxed double passed for a
		// Float parameter throws InvalidCastException.
		MaterialParameter param = customParameters.Find(delegate(MaterialParameter x)
		{
			return x.name.Equals(paramName);
		});
		if (param != null) {
			switch (param.type) {
			case MaterialParameter.ParameterType.Color:
				param.colorValue = (Color)value;
				break;
			case MaterialParameter.ParameterType.Float:
				param.floatValue = (float)value;
				break;
			case MaterialParameter.ParameterType.Int:
				param.intValue = (int)value;
				break;
			case MaterialParameter.ParameterType.Texture:
				param.textureValue = (Texture)value;
				break;
			case MaterialParameter.ParameterType.TextureOffset:
				param.textureOffsetValue = (Vector2)value;
				break;
			case MaterialParameter.ParameterType.TextureScale:
				param.textureScaleValue = (Vector2)value;
				break;
			case MaterialParameter.ParameterType.Vector:
				param.vectorValue = (Vector4)value;
				break;
			}
		}
	}
	
	public void AddMaterials(GameObject parentObject)
	{
		string exclusion = null;
		// The inhibitor's name filter is used only when exactly one is found in the hierarchy;
		// with none or several, every matching material is kept.
		BlackShaderManagerInhibitor[] bs = parentObject.GetComponentsInChildren<BlackShaderManagerInhibitor>();
		if (bs.Length == 1) {
			exclusion = bs[0].materialNameWildCard;
		}
		// Includes inactive children. sharedMaterials are used below, so the material assets
		// themselves are registered and changed.
		Renderer[] renderers = parentObject.GetComponentsInChildren<Renderer>(true);
		foreach (Renderer r in renderers) {
			bool excluded = excludeFromUpdates.Contains(r.gameObject);
			foreach (Material m in r.sharedMaterials) {
				bool wildC = string.IsNullOrEmpty(wildCard) == false;
				if (m != null && m.shader != null && m.shader.name != null) {
					if (wildC && m.shader.name.Contains(wildCard) == true || shaderNames.Contains(m.shader.name)) {
						if (exclusion == null || m.name.Contains(exclusion) == false) {
							matList.Add(m);
							if (excluded) {
								excludeList.Add(m);
							}
						}
					}
				}
			}
		}
		UpdateAllMaterials();
	}
	
	public void RegisterShadowCaster(BlackShadowCaster c, Material mat)
	{
		// Adds the caster's generated material to matList so later updates reach it, and hands
		// over the current light straight away.
		m_casters.Add(c);
		matList.Add(mat);
		c.RefreshLight(m_dirLight == null ? null : m_dirLight.GetComponent<Light>());
	}
	
	public void RemoveShadowCaster(BlackShadowCaster c, Material mat)
	{
		matList.Remove(mat);
		m_casters.Remove(c);
	}

	public void Initialize()
	{
		// Drops materials and casters without notifying the casters, which still hold their
		// reference to this manager.
		matList.Clear();
		m_casters.Clear();
	}
	
	public void RefreshShaders()
	{
		
	}
}
