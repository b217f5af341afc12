/*
 * Sets up a battle arena in the scene and plays its scripted effect objects. Initialize runs as a
 * coroutine that finds the child shader manager and registers every material under the arena with
 * it. Activated then instantiates the camera and slot prefabs under the arena, registers each
 * visual agent's materials with that same manager, and hands the arena to the camera manager. For
 * that reason the shader manager must already be set, by Initialize or in the Inspector.
 * DestroyPrefabInstances undoes the instantiation. The event handlers map battle moments to effect
 * events, and PlayEffect switches between one lasting main effect and timed effects that hand
 * control back to it.
 */
using Lornetro;
using TalviNia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class BattleArena : MonoBehaviour {
    // Shader Manager
    public BlackShaderManager activeShaderManager;

    [SerializeField]
    public GameObject gameplayCameraParent;

    /// <summary>
    /// These hold the instances created by Activated, not the prefab assets, and
    /// DestroyPrefabInstances destroys them.
    /// </summary>
    public GameObject iCamerasPrefab;
    public GameObject iSlotsPrefab;

    public IEnumerator Initialize() {
        // Resumes only at the end of the current frame, after rendering, before the shader manager
        // lookup and material registration.
        yield return new WaitForEndOfFrame();

        activeShaderManager = GetComponentInChildren<BlackShaderManager>();
        activeShaderManager.Initialize();

        // Add all the children
        activeShaderManager.AddMaterials(gameObject);
    }

    /// <summary>
    /// PlayEffectCoroutine plays only the first entry whose Event matches, so a later entry with
    /// the same Event is never played.
    /// </summary>
    public List<ArenaEffect> arenaEffects = new List<ArenaEffect>();

    private void OnEnable() {
        Lornetro.Extensions.UpdateShaders(gameObject);
    }

    public void DestroyPrefabInstances() {
        if (iCamerasPrefab != null) {
            // Clearing the camera parent makes GetGameplayCameras fall back to the arena's own
            // child cameras.
            gameplayCameraParent = null;
            // Destroy takes effect only at the end of the frame, so the instance is detached first
            // to drop it from the arena's hierarchy at once. Child lookups in the same frame then
            // no longer find its cameras or slots.
            iCamerasPrefab.transform.parent = null;
            Destroy(iCamerasPrefab);
        }

        if (iSlotsPrefab != null) {
            iSlotsPrefab.transform.parent = null;
            Destroy(iSlotsPrefab);
        }
    }

    /// <summary>
    /// Called when the Battle Arena is ready and active in the scene.
    /// </summary>
    public void Activated(UnityEngine.Object camerasPrefab, UnityEngine.Object slotsPrefab) {
        gameObject.SetActive(true);

        if (camerasPrefab != null) {
            iCamerasPrefab = GameObject.Instantiate(camerasPrefab) as GameObject;
            if (iCamerasPrefab != null) {
                iCamerasPrefab.transform.SetParent(transform);

                // Assign the currently selected player's game camera parent
                gameplayCameraParent = iCamerasPrefab;
            }
        }

        if (slotsPrefab != null) {
            iSlotsPrefab = GameObject.Instantiate(slotsPrefab) as GameObject;
            if (iSlotsPrefab != null) {
                iSlotsPrefab.transform.SetParent(transform);

                // The slots prefab must contain a SlotsContainer somewhere in its hierarchy for
                // this Initialize call to have a target.
                SlotsContainer introArenaSlots = iSlotsPrefab.gameObject.GetComponentInChildren<SlotsContainer>();
                introArenaSlots.Initialize();
            }
        }

        Lornetro.Extensions.OptimizeParticles(Singleton<DeviceQualityManager>.Instance, gameObject, true);
        Lornetro.Extensions.OptimizeShadows(Singleton<DeviceQualityManager>.Instance, gameObject);

        VisualManager vm = GameplayServiceLocatorHelper.Get<VisualManager>();
        foreach(VisualPlayerAgent visualPlayerAgent in vm.visualObjectList) {
            activeShaderManager.AddMaterials(visualPlayerAgent.gameObject);
        }

        // Starts a fresh touch camera list so that only the main camera is registered, and any
        // cameras registered earlier are dropped.
        EasyTouch.instance.touchCameras = new List<ECamera>();
        EasyTouch.SetCamera(Camera.main, false);

        CameraManager.Instance.battleArena = this;
        CameraManager.Instance.SetupArenaCameras();
        CameraManager.Instance.SetupTimeshiftCamera();
    }

    public Camera[] GetGameplayCameras() {
        if (gameplayCameraParent != null) {
            // Passing true includes cameras on inactive objects.
            return gameplayCameraParent.GetComponentsInChildren<Camera>(true);
        }

        return GetComponentsInChildren<Camera>(true);
    }

    public void PlayEffect(EffectEvent eventType) {
        StartCoroutine(PlayEffectCoroutine(eventType));
    }

    private IEnumerator PlayEffectCoroutine(EffectEvent eventType) {
        // If there is no matching effect, or the match has no trigger objects, nothing changes and
        // the current main effect stays as it is.
        ArenaEffect effect = arenaEffects.Find(e => e.Event == eventType);
        if (effect == null || effect.triggerObjects.Count <= 0) {
            yield break;
        }

        playingEffect = effect.Event;
        for (int i = 0; i < effect.triggerObjects.Count; i++) {
            GameObject triggerObject = effect.triggerObjects[i];
            if (triggerObject != null) {
                triggerObject.SetActive(true);
            }
        }

        // Example: the main effect is GOFIRST with triggerTime 0, and BIGHITYOU then plays with
        // triggerTime 2. After 2 seconds, if no other effect started meanwhile, GOFIRST is played
        // again and its objects are reactivated.
        if (effect.triggerTime > 0f) {
            yield return new WaitForSeconds(effect.triggerTime);

            // Return to the main effect if nothing else started meanwhile
            if (playingEffect == effect.Event) {
                PlayEffect(currentMainEvent);
            }
            yield break;
        }

        // Only an effect with a triggerTime of zero or less becomes the main effect that timed
        // effects return to.
        currentMainEvent = effect.Event;
    }

    public void OnPlayerCharacterDeath() {
        PlayEffect(EffectEvent.KILLENEMY);
    }

    public void OnOpponentCharacterDeath() {
        PlayEffect(EffectEvent.KILLYOU);
    }

    public void OnPlayerCriticalHitReceived() {
        PlayEffect(EffectEvent.BIGHITENEMY);
    }

    public void OnOpponentCriticalHitReceived() {
        PlayEffect(EffectEvent.BIGHITYOU);
    }

    public void OnPvpFirstTurn(bool playerFirst) {
        if (playerFirst) {
            PlayEffect(EffectEvent.GOFIRST);
        }
        else {
            PlayEffect(EffectEvent.GOSECOND);
        }
    }

    public void OnEndGame(bool playerwon) {
        if (playerwon) {
            PlayEffect(EffectEvent.VICTORYYOU);
        }
        else {
            PlayEffect(EffectEvent.VICTORYENEMY);
        }
    }

    [Serializable]
    public partial class ArenaEffect {
        public float triggerTime;
        public List<GameObject> triggerObjects = new List<GameObject>();
    }
}
