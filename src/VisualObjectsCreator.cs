/*
 * Builds the visual GameObjects for sim characters. CreatePlayerAgent looks up the character's
 * scriptable object in the database singleton, and LoadCharacterModel instantiates its prefab and
 * applies device-quality particle and shadow optimisation. RenderingFixes then adds a
 * BlackShadowCaster to every renderer and sets a scale-compensating shader float. The created
 * model gets a VisualPlayerAgent bound to the sim agent, and whenever no model results, a capsule
 * primitive stands in. The CreateModel overloads reuse the same load path without binding a sim
 * object.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class VisualObjectsCreator
{
	private void RenderingFixes(GameObject model, bool isXLarge)
	{
		// Decided once from the active scene's name and passed to every shadow caster added below.
		bool inGame = SceneManager.GetActiveScene().name.Contains(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("⓶ⓌⓈ⓱Ⓚⓖⓑ", 9381));

		foreach (SkinnedMeshRenderer skinnedRenderer in model.GetComponentsInChildren<SkinnedMeshRenderer>(true))
		{
			// Replaces the local bounds with a 100-unit cube around the same centre, so culling
			// tests that fixed box instead of the mesh's own extents.
			skinnedRenderer.localBounds = new Bounds(skinnedRenderer.localBounds.center, new Vector3(100f, 100f, 100f));
			BlackShadowCaster shadowCaster = skinnedRenderer.gameObject.AddComponent<BlackShadowCaster>();
			shadowCaster.SetInGame(inGame, isXLarge);
			// Only XLarge models whose renderer has more than one material register the full
			// material list; every renderer still registers its first material next.
			if (skinnedRenderer.sharedMaterials.Length > 1 && isXLarge)
			{
				shadowCaster.SetCharacterMaterials(skinnedRenderer.materials);
			}
			shadowCaster.SetCharacterMaterial(skinnedRenderer.material);
			// Same value as in BlackManualRescaleNormal: one over the renderer's effective X
			// scale, for example 0.25 for scale 4.
			skinnedRenderer.material.SetFloat(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("≠≭≚≌≜≞≓≚≱≐≍≒≞≓", 8767), 1f / skinnedRenderer.transform.TransformVector(new Vector3(1f, 0f, 0f)).magnitude);
		}

		foreach (MeshRenderer meshRenderer in model.GetComponentsInChildren<MeshRenderer>())
		{
			BlackShadowCaster shadowCaster = meshRenderer.gameObject.AddComponent<BlackShadowCaster>();
			shadowCaster.SetInGame(inGame, isXLarge);
			shadowCaster.SetCharacterMaterial(meshRenderer.material);
			meshRenderer.material.SetFloat(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("ᘒᘟᘨᘾᘮᘬᘡᘨᘃᘢᘿᘠᘬᘡ", 5709), 1f / meshRenderer.transform.TransformVector(new Vector3(1f, 0f, 0f)).magnitude);
		}

		if (model != null)
		{
			Lornetro.Extensions.UpdateShaders(model);
		}
	}

	private GameObject LoadCharacterModel(GameObject prefab, bool isXLarge)
	{
		GameObject model = null;
		if (prefab != null)
		{
			model = Object.Instantiate<GameObject>(prefab);
			// Optimisation runs on the fresh instance before RenderingFixes, so the shadow casters
			// are added to the already optimised hierarchy; a null prefab yields null.
			Lornetro.Extensions.OptimizeParticles(Singleton<TalviNia.DeviceQualityManager>.Instance, model, false);
			Lornetro.Extensions.OptimizeShadows(Singleton<TalviNia.DeviceQualityManager>.Instance, model);
			model.transform.localPosition = Vector3.zero;
			RenderingFixes(model, isXLarge);
		}
		return model;
	}

	public GameObject CreatePlayerAgent(Lornetro.SimPlayerAgent simPlayerAgent)
	{
		Lornetro.ScriptableObjectDatabase database = Singleton<Lornetro.ScriptableObjectDatabase>.Instance;
		GameObject model = null;
		if (database != null)
		{
			// Returns null after logging when the definition or its scriptable object name is
			// missing.
			CharacterScriptableObject characterScriptableObject = CreateScriptableObject(database, simPlayerAgent.primaryCharacterDefinition);
			if (characterScriptableObject != null)
			{
				bool isXLarge = characterScriptableObject.characterSize == CharacterScriptableObject.Size.XLarge;
				model = LoadCharacterModel(characterScriptableObject.modelPrefab, isXLarge);
				if (model != null)
				{
					// Name format arguments are prefab name, character definition id and sim
					// object id.
					model.name = string.Format(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("ᖒᗙᖔᖶᖒᗘᖔᖶᖀᖍᖲᖒᗛᖔᖴ", 5609), characterScriptableObject.modelPrefab.name, simPlayerAgent.primaryCharacterDefinition.id, simPlayerAgent.GetObjectId());
					VisualPlayerAgent visualPlayerAgent = model.AddComponent<VisualPlayerAgent>();
					visualPlayerAgent.characterScriptableObject = characterScriptableObject;
					visualPlayerAgent.SetSimObject(simPlayerAgent);
					model.AddComponent<CharacterAnimEventReceiver>();
				}
			}
		}
		else
		{
			GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 5962));
		}

		// Reached when the database is missing, no character object is found, or its prefab is
		// null; the fallback has no characterScriptableObject or anim event receiver.
		if (model == null)
		{
			model = GameObject.CreatePrimitive(PrimitiveType.Capsule);
			model.AddComponent<BoxCollider>();
			VisualPlayerAgent fallbackAgent = model.AddComponent<VisualPlayerAgent>();
			fallbackAgent.SetSimObject(simPlayerAgent);
		}
		return model;
	}

	private CharacterScriptableObject CreateScriptableObject(Lornetro.ScriptableObjectDatabase scriptableObjectDatabase, Lornetro.SimCharacterDefinition characterSDefinition)
	{
		if (characterSDefinition == null)
		{
			GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("┅┩┳┪┢╦┨┩┲╦┠┯┨┢╦┥┮┧┴┧┥┲┣┴│┣┠┯┨┯┲┯┩┨╦┠┩┴╦┵┯┫┖┪┧┿┣┴┇┡┣┨┲╧╦", 9542));
			return null;
		}
		if (string.IsNullOrEmpty(characterSDefinition.characterScriptableObject))
		{
			GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("⓼ⓐⓊⓓⓛ⒟ⓑⓐⓋ⒟ⓙⓖⓑⓛ⒟ⓒⓐⓛⓚⓓ⓯Ⓧⓚⓙⓞⓝ⒟ⓙⓐⓍ⒟ⓜⓗⓞⓍⓞⓜⓋⓚⓍ⓻ⓚⓙⓖⓑⓖⓋⓖⓐⓑ⒅⒟", 9407) + characterSDefinition.ToString());
			return null;
		}
		// The as cast yields null when the named object is not a CharacterScriptableObject.
		return scriptableObjectDatabase.GetScriptableObjectByName(characterSDefinition.characterScriptableObject) as CharacterScriptableObject;
	}

	public GameObject CreateModel(CharacterScriptableObject characterScriptableObj)
	{
		// The argument must be non-null; it is dereferenced without a check.
		bool isXLarge = characterScriptableObj.characterSize == CharacterScriptableObject.Size.XLarge;
		return LoadCharacterModel(characterScriptableObj.modelPrefab, isXLarge);
	}

	public GameObject CreateModel(GameObject modelPrefab)
	{
		// A bare prefab is always treated as non-XLarge.
		return LoadCharacterModel(modelPrefab, false);
	}
}
