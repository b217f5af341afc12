/*
 * Asset data for an event ability: animation and camera choices in normal and XL variants, the
 * playback trigger, an effect package and a UI linkage. It can instantiate a summoned character's
 * model into the visual manager. It resolves effects from its own package or, if it has none, from
 * a parent ability's package.
 */
using System.Collections.Generic;
using UnityEngine;
using Lornetro;
using JalleMex;

public class EventBehaviourScriptableObject : TunableScriptableObject
{
    public enum EventPlaybackType
    {
        PlayOnHitAnimationTrigger,
        NO_INTERACTION_ANIMATION,
    }

    public static class PlaybackType
    {
        public const EventPlaybackType PlayOnHitAnimationTrigger = EventPlaybackType.PlayOnHitAnimationTrigger;
    }

    public CharacterAnimator.AbilityAnimation animationType;
    public CharacterAnimator.AbilityAnimation xLAnimationType;
    public CameraTypes cameraType;
    public CameraTypes xLCameraType;
    public CameraTypes secondCamera;
    public EventPlaybackType playbackType;

    /// <summary>
    /// Sets the main and XL cameras to Main, the second camera to NONE and playback to the
    /// hit-animation trigger; values stored in the asset can replace these.
    /// </summary>
    public EventBehaviourScriptableObject()
    {
        cameraType = CameraTypes.Main;
        secondCamera = CameraTypes.NONE;
        xLCameraType = CameraTypes.Main;

        playbackType = PlaybackType.PlayOnHitAnimationTrigger;
    }

    public bool ActivateCloseupCamera;
    public List<GameObject> customCameras;
    public List<GameObject> xLCustomCameras;

    /// <summary>
    /// The FX Package used for this ability. Contains all VFX / SFX references, and corresponding triggers.
    /// </summary>
    [Tooltip("The FX Package used for this ability. Contains all VFX / SFX references, and corresponding triggers.")]
    public Lornetro.FXPackage fxPackage;

    public UIAssetLinkage assetLinkage;

    public bool HasAnimation()
    {
        return animationType != CharacterAnimator.AbilityAnimation.None;
    }

    public bool HasXLAnimCamera
    {
        get
        {
            return xLAnimationType != CharacterAnimator.AbilityAnimation.None;
        }
    }

	/// <summary>
	/// Instantiates the prefab at unit scale and zero local position; returns null when no prefab
	/// is given.
	/// </summary>
	private GameObject LoadCharacterModel(GameObject prefab)
	{
		GameObject temp = null;
		if (prefab != null)
		{
			temp = GameObject.Instantiate(prefab);
			temp.transform.localScale = Vector3.one;
			temp.transform.localPosition = Vector3.zero;
		}
		return temp;
	}

    /// <summary>
    /// Acts only when the tunable data is a sim event that names a summon character the visual
    /// manager has not stored yet. The model is then instantiated and added under that name. If the
    /// database lookup returns null, for instance because that asset has not finished loading,
    /// nothing is added and a later call can try again.
    /// </summary>
    public void PreloadSummonCharacterAssets()
    {
        SimEventBehaviour simEvent = this.GetTunableObject() as SimEventBehaviour;
        if (simEvent != null)
        {
            if (!string.IsNullOrEmpty(simEvent.summonCharacter))
            {
                VisualManager visualMgr = GameplayServiceLocatorHelper.Get<VisualManager>();
                if (visualMgr != null && !visualMgr.summonCharacterByName.ContainsKey(simEvent.summonCharacter))
                {
                    CharacterScriptableObject charSO = null;

                    ScriptableObjectDatabase scriptableObjectDb = ScriptableObjectDatabase.Instance;
                    if (scriptableObjectDb != null)
                    {
                        charSO = scriptableObjectDb.GetScriptableObjectByName(simEvent.summonCharacter) as CharacterScriptableObject;
                    }

                    if (charSO != null)
                    {
                        GameObject model = LoadCharacterModel(charSO.modelPrefab);
                        if (model != null)
                        {
                            visualMgr.AddSummonCharacter(simEvent.summonCharacter, model);
                        }
                    }
                }
            }
        }
    }

    #region FxPackages

    /// <summary>
    /// Prefers this ability's own package. If there is none and the parent ID is positive, it uses
    /// the package of the ability found by that ID. Otherwise it returns an empty list, so
    /// parentBehaviourId 0 with no package gives an empty list.
    /// </summary>
    public List<VFXInfo> GetFxPackage(CallType callType, int parentBehaviourId)
    {
        List<VFXInfo> effectList = new List<VFXInfo>();
        if (fxPackage != null)
        {
            effectList = fxPackage.GetEffectsByCallType(callType);
        }
        else if (parentBehaviourId > 0) // Check if this ability has an EventBehaviourParentID, and if so, retrieve the FX Package off of the parent ability.
        {
            var parentEvent = Lornetro.TunableScriptableObjectDatabase.Instance.GetTunableObjectBySID(parentBehaviourId) as EventBehaviourScriptableObject;
            if (parentEvent != null && parentEvent.fxPackage != null)
            {
                effectList = parentEvent.fxPackage.GetEffectsByCallType(callType);
            }
        }

        return effectList;
    }

    #endregion
}
