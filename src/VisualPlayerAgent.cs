/*
 * Drives the on-screen side of one battle agent (a Lornetro.SimPlayerAgent), turning ability use,
 * death, revive, swap and intro into calls on a CharacterAnimator plus VFX, audio and camera
 * switches. Initialize is a coroutine that has to finish before most other methods run, because
 * they dereference characterAnimator without a null check; it subscribes the handlers that put the
 * tracked visual state back to Idle. UseAbility, Die and PlayDeathAnimation add further handlers
 * per action, and the hit, death and effect handlers remove themselves once they fire. Hiding
 * moves the agent's hierarchy and its attached effects onto a hide layer, with the original layers
 * kept in a shared dictionary. Coroutines such as WaitForVisualState poll CurrentVisualState once
 * per frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class VisualPlayerAgent : VisualObject
{
    public int slotId { get; set; }

    public CharacterScriptableObject characterScriptableObject;

    // get child object transforms (even inactive) at start
    private AnimBoneCache animBoneCache;

    /// <summary>
    /// Effects attached to this agent, keyed by prefab name. The map is created in Initialize, so
    /// it is null until then. Because entries are added with Dictionary.Add, a second effect with
    /// the same prefab name throws.
    /// </summary>
    public Dictionary<string, Transform> currentEffects = null;

    [SerializeField]
    public Lornetro.SimPlayerAgent simObject = null;
    /// <summary>
    /// Set by SetTarget and UseAbility. The move and face-target handlers dereference it without
    /// checking for null.
    /// </summary>
    private VisualPlayerAgent currentTarget = null;

    private const float WaitForInteractionAnimTimeout = 4.0f;
    /// <summary>
    /// Set from CurrentHasHitEvents whenever the animator reports an interaction state change, and
    /// cleared by OnHitEventHandler on the last hit of the last queued interaction.
    /// </summary>
    private bool waitingForHit = false;

    public bool isVisible = false;
    public bool isCurrentPlayer = false;
    public bool isFeigningDeath = false;
    public Transform slotTransform;

    public Lornetro.SimBattleLineDefinition BattleLineDef { get; private set; }

    public CharacterAnimator characterAnimator { get; private set; }
    public CharacterAnimEventReceiver characterAnimEventReceiver { get; private set; }
    /// <summary>
    /// Static, so every agent shares one value; each instance's Awake resolves it again from the
    /// layer name.
    /// </summary>
    private static int hideLayer;
    public ControlPositionFromCurve deathFadeControl { get; private set; }
    /// <summary>
    /// Holds the layer each GameObject had before it was hidden. Only the first recorded value is
    /// kept, so hiding twice does not overwrite the original layer with hideLayer.
    /// </summary>
    private Dictionary<GameObject, int> originalLayersByGameObject = new Dictionary<GameObject, int>();
    
    /// <summary>
    /// Returns false when the animator is missing or this component is disabled or inactive.
    /// Otherwise it stays true both while a clip plays and while an ability animation is still
    /// waiting in the queue.
    /// </summary>
    public bool IsAnimating()
    {
        if (characterAnimator == null || !this.isActiveAndEnabled)
        {
            return false;
        }

        return characterAnimator.IsAnimating || characterAnimator.hasAbilityAnimQueued;
    }

    /// <summary>
    /// Treats the state as bit flags, and a state of 0 never matches any mask. Example: a state
    /// value of 4 checked against mask 6 gives 4 &amp; 6 = 4, so the result is true.
    /// </summary>
    public bool IsInVisualState(int stateMask)
    {
        return (int)CurrentVisualState > 0 && ((int)CurrentVisualState & stateMask) > 0;
    }

    public bool WaitForHit()
    {
        return waitingForHit;
    }

    public bool WaitForTransform { get; set; }

    /// <summary>
    /// Removes the three handlers added in Initialize so the animator stops calling into this
    /// destroyed agent. Delegates compare equal by target and method, so new Action instances
    /// remove them.
    /// </summary>
    private void OnDestroy()
    {
        if(characterAnimator != null)
        {
            characterAnimator.OnNextIdle -= new Action(this.OnStopAnimatingHandler);
            characterAnimator.OnStopAnimating -= new Action(this.OnStopAnimatingHandler);
            characterAnimator.OnStateChangedInteraction -= new Action(this.OnStateChangedInteractionHandler);
        }
    }

    public bool IsInteracting
    {
        get { return characterAnimator != null ? characterAnimator.IsInteraction : false; }
    }

    /// <summary>
    /// True for any size other than Normal. RequiresXLAnimCamera is narrower: it needs DoubleSize
    /// or a later value in the enum's order.
    /// </summary>
    public bool IsLargerThanNormal
    {
        get { return characterScriptableObject.characterSize != CharacterSize.Normal; }
    }

    /// <summary>
    /// Builds a new AgentBattleData on every read. The unit number is 0 when there is no primary
    /// definition. The lambda captures sim, so it reads the current action each time it is invoked
    /// and returns -1 when there is no behaviour component or no current action.
    /// </summary>
    public AgentBattleData BattleData
    {
        get
        {
            Lornetro.SimPlayerAgent sim = simObject;
            if (sim == null)
            {
                return null;
            }
            int unit = sim.primaryCharacterDefinition != null ? sim.primaryCharacterDefinition.unitNumber : 0;
            return new AgentBattleData(unit, () => sim.behaviourComponent != null && sim.currentAction != null ? sim.currentAction.instanceId : -1);
        }
    }

    public AgentBattleData Targetable { get { return BattleData; } }

    public bool RequiresXLAnimCamera
    {
        get { return characterScriptableObject.characterSize >= CharacterSize.DoubleSize; }
    }

    public bool IsAnimatingPowerInteraction
    {
        get { return BattleLineDef != null && BattleLineDef.isAnimatingPowerInteraction; }
    }

    public string InfoPanelType
    {
        get { return characterScriptableObject.agentInfoPanelType; }
    }

    /// <summary>
    /// Each loop assigns and then yields, so even when both components exist from the start this
    /// takes at least two frames. If a component never appears, the loop keeps waiting.
    /// </summary>
    public IEnumerator Initialize()
    {
        while (animBoneCache == null)
        {
            animBoneCache = this.GetComponent<AnimBoneCache>();
            yield return null;
        }

        while (characterAnimator == null)
        {
            characterAnimator = this.GetComponent<CharacterAnimator>();
            yield return null;
        }

        // Both "next idle" and "stop animating" go to the same handler, which returns the state to
        // Idle unless another ability animation is queued.
        characterAnimator.OnNextIdle += new Action(this.OnStopAnimatingHandler);
        characterAnimator.OnStopAnimating += new Action(this.OnStopAnimatingHandler);
        characterAnimator.OnStateChangedInteraction += new Action(this.OnStateChangedInteractionHandler);

        this.SetVisualState(VisualPlayerAgent.VisualState.Idle);

        // Created only after the component waits, so AddVisualEffect must not be called before
        // Initialize reaches this point.
        currentEffects = new Dictionary<string, Transform>();
        // The death fade stays disabled until TriggerDeathFade turns it on for a dead agent.
        deathFadeControl = GetComponent<ControlPositionFromCurve>();
        if (deathFadeControl != null)
        {
            deathFadeControl.enabled = false;
        }

        characterAnimEventReceiver = this.GetComponent<CharacterAnimEventReceiver>();
    }

    /// <summary>
    /// Force-expires every tracked effect and empties the map. If no VFXManager is available, the
    /// entries are kept.
    /// </summary>
    public void DeactivateVFX()
    {
        VFXManager vm = GameplayServiceLocatorHelper.Get<VFXManager>();
        if(vm != null && currentEffects != null)
        {
            foreach (KeyValuePair<string, Transform> effectTransform in currentEffects)
            {
                vm.ForceExpireVFX(effectTransform.Value);
            }
            this.currentEffects.Clear();
        }
    }

    public void Awake()
    {
        hideLayer = LayerMask.NameToLayer("HideLayer");
    }

    /// <summary>
    /// The hide branch walks the whole subtree and records original layers. The show branch ignores
    /// trans and restores every recorded object, then clears the record. A single show call
    /// therefore brings back both the agent and its effects, and later show calls find nothing left
    /// to restore.
    /// </summary>
    private void ChangeLayersRecursively(Transform trans, bool show)
    {
        if (!show)
        {

            if (!originalLayersByGameObject.ContainsKey(trans.gameObject))
                originalLayersByGameObject.Add(trans.gameObject, trans.gameObject.layer);

            trans.gameObject.layer = hideLayer;



            foreach (Transform child in trans)
                this.ChangeLayersRecursively(child, show);

        }
        else
        {

            foreach (KeyValuePair<GameObject, int> obj in originalLayersByGameObject)
            {
                obj.Key.layer = obj.Value;
            }

            originalLayersByGameObject.Clear();
        }
    }

    /// <summary>
    /// While the agent is hidden, the new effect's subtree is moved onto the hide layer right away.
    /// While it is visible, the show branch runs and restores whatever the record holds.
    /// </summary>
    public void AddVisualEffect(string prefabName, Transform trans)
    {
        ChangeLayersRecursively(trans, isVisible);
        currentEffects.Add(prefabName, trans);
    }

    /// <summary>
    /// The agent's own hierarchy is handled first. On show, that first call already restores the
    /// effects as well, because restoring covers every recorded object.
    /// </summary>
    public void ShowVisuals(bool show)
    {
        isVisible = show;

        ChangeLayersRecursively(this.transform, show);

        if (currentEffects != null)
        {
            foreach (KeyValuePair<string, Transform> effectTransform in currentEffects)
            {
                if (effectTransform.Value != null)
                {
                    ChangeLayersRecursively(effectTransform.Value, show);
                }
            }
        }

    }

    /// <summary>
    /// Fires at most once per fade: the enabled check stops a restart. It also requires the sim
    /// agent to be dead and this GameObject to be active. Revive disables the fade again.
    /// </summary>
    public void TriggerDeathFade()
    {
        if (deathFadeControl != null && !deathFadeControl.enabled && !simObject.isAlive && this.gameObject.activeSelf)
            deathFadeControl.enabled = true;
    }

    /// <summary>
    /// Expects a SimPlayerAgent; any other type leaves simObject null. BattleLineDef is only looked
    /// up for a positive id, so otherwise it keeps its earlier value.
    /// </summary>
    public override void SetSimObject(BlackSimObject simObject)
    {
        base.SetSimObject(simObject);

        this.simObject = simObject as Lornetro.SimPlayerAgent;
        isVisible = this.simObject.isVisible;
        if(this.simObject.battleLineDefId > 0)
        {
            BattleLineDef = GameLoader.DataManager.GetTunableObjectOfType(Lornetro.SimDataTypes.BattleLine, this.simObject.battleLineDefId, 1) as Lornetro.SimBattleLineDefinition;
        }
    }

    public Lornetro.SimPlayerAgent GetSimObject()
    {
        return simObject;
    }

    /// <summary>
    /// Returns null until Initialize has found the bone cache.
    /// </summary>
    public Transform GetJoint(AgentJoint joint)
    {
        if (animBoneCache != null)
        {
            return animBoneCache.GetJoint(joint);
        }

        return null;
    }

    public void StartInteraction(EventBehaviourScriptableObject eso)
    {
        characterAnimator.StartInteraction();
    }

    // non-interaction animations should call this
    public void ForceStartInteraction()
    {
        characterAnimator.ForceStartInteraction();
    }

    public void TweenToTarget(VisualPlayerAgent target, float time = 1.0f, float delay = 0.0f)
    {
        characterAnimator.TweenToTarget(target.gameObject, time, delay);
    }

    /// <summary>
    /// Sets the animator's idle type to 0.
    /// </summary>
    public void ChangeHealthyModel()
    {
        characterAnimator.SetIdleType(0.0f);
    }

    /// <summary>
    /// Waits the camera definition's waitForCamSwitch seconds, then activates the cameras and runs
    /// the callback. If there is no definition, it only logs an error, and the callback never runs.
    /// </summary>
    public IEnumerator WaitForCameraSwitch(Lornetro.CameraTypes cameraType, Lornetro.CameraTypes secondCamera, VisualPlayerAgent source, VisualPlayerAgent target, Action afterCameraSwitch = null)
    {
        Lornetro.CameraDefinition camDef = Lornetro.CameraManager.Instance.GetCameraDefinitionFromType(cameraType);

        if(camDef != null)
        {
            yield return new WaitForSeconds(camDef.waitForCamSwitch);
            
            Lornetro.CameraManager.Instance.SetActiveCamera(cameraType, secondCamera, source, target, false);
            if(afterCameraSwitch != null)
            {
                afterCameraSwitch();
            }
        }
        else
        {
            GARLETORDebug.LogError("No camDef for camera " + cameraType.ToString() + " !!INTERACTION WILL FAIL!!");
        }
    }

    public void SetTarget(VisualPlayerAgent target)
    {
        currentTarget = target;
    }
    
    /// <summary>
    /// Does nothing unless the event has an animation. Each call subscribes five animator handlers.
    /// The branch is chosen as follows: specials play their own clip; TAP_SINGLE plays directly;
    /// other interactions play directly only for large Team2 agents outside a power interaction,
    /// and otherwise queue the interaction and play Basic_cycle.
    /// </summary>
    public void UseAbility(VisualPlayerAgent target, EventBehaviourScriptableObject eso)
    {
        currentTarget = target;

        if (eso.HasAnimation())            
        {
            this.SetVisualState(VisualPlayerAgent.VisualState.Animating);

            characterAnimator.OnHitEvent += new Action<int, int, int, int>(this.OnHitEventHandler);
            characterAnimator.OnMoveEvent += new Action<float>(this.OnMoveHandler);
            characterAnimator.OnFaceTargetEvent += new Action<float>(this.OnFaceTargetHandler);
            characterAnimator.OnEffectStartEvent += new Action<string>(this.OnEffectStartHandler);
            characterAnimator.OnEffectStopEvent += new Action<string>(this.OnEffectStopHandler);

            InteractionEventScriptableObject interactionESO = eso as InteractionEventScriptableObject;            

            bool isSpecialAbility = false;  // if it is a special ability, then camera will not affect AgentInfo
            // Reset before branching, so a special from an earlier ability does not stay flagged.
            Lornetro.CameraManager.Instance.isSpecialActive = false;

            if (interactionESO != null)
            {
                Lornetro.SimActionBehaviour simAction = interactionESO.GetTunableObject() as Lornetro.SimActionBehaviour;
                if (simAction != null && simAction.actionCategory == Lornetro.SimActionCategory.Special)
                {
                    isSpecialAbility = true;
                    // The XL clip is used only when the target needs the XL camera and the event
                    // also provides one. For example, a DoubleSize target with an event that has
                    // no XL camera falls back to animationType.
                    characterAnimator.PlayAbilityAnimation(target.RequiresXLAnimCamera && eso.HasXLAnimCamera ? eso.xLAnimationType : eso.animationType);
                    StartCoroutine(this.PlayCharacterFX(characterScriptableObject.characterFX.specialEffortSFX));

                    Lornetro.CameraManager.Instance.isSpecialActive = true;
                }
                else if (interactionESO.interactionType == InteractionType.TAP_SINGLE)
                {
                    characterAnimator.PlayAbilityAnimation(target.RequiresXLAnimCamera && eso.HasXLAnimCamera ? eso.xLAnimationType : eso.animationType);
                    StartCoroutine(this.PlayCharacterFX(characterScriptableObject.characterFX.basicEffortSFX_single));
                }
                else
                {
                    
                    // Large Team2 agents skip the interaction queue unless their battle line is
                    // animating a power interaction.
                    if(this.IsLargerThanNormal && simObject.faction == FactionType.Team2 && !this.IsAnimatingPowerInteraction)
                    {
                        characterAnimator.PlayAbilityAnimation(target.RequiresXLAnimCamera && eso.HasXLAnimCamera ? eso.xLAnimationType : eso.animationType);
                    }
                    else
                    {
                        // The interaction type and a blend of 0 are set before queueing, so the
                        // queued animation starts from the cycle clip played next.
                        characterAnimator.SetInteractionType(interactionESO.interactionType);
                        characterAnimator.SetInteractionBlend(0.0f, false);
                        characterAnimator.QueueInteractionAnimation(eso, target);
                        characterAnimator.PlayAbilityAnimation(CharacterAnimator.AbilityAnimation.Basic_cycle, 2);
                    }

                    // The effort sound is chosen separately from the animation path. Triple taps
                    // win over the Secondary-category sound.
                    if(interactionESO.interactionType == InteractionType.TAP_SUCCESSIVE_FIXED)
                    {
                        StartCoroutine(this.PlayCharacterFX(characterScriptableObject.characterFX.basicEffortSFX_triple));
                    }
                    else if(simAction != null && simAction.actionCategory == Lornetro.SimActionCategory.Secondary)
                    {
                        StartCoroutine(this.PlayCharacterFX(characterScriptableObject.characterFX.energyEffortSFX));
                    }
                }
            }
            else
            {
                characterAnimator.PlayAbilityAnimation(target.RequiresXLAnimCamera && eso.HasXLAnimCamera ? eso.xLAnimationType : eso.animationType);
            }

            // change camera type
            Lornetro.CameraTypes cameraType = target.RequiresXLAnimCamera && eso.HasXLAnimCamera ? eso.xLCameraType : eso.cameraType;
            Lornetro.CameraTypes secondCamera = eso.secondCamera;

            // deactivate all info bars on specials
            StartCoroutine(this.WaitForCameraSwitch(cameraType, secondCamera, this, target, delegate ()
            {
                if (isSpecialAbility && BlackcombServiceLocator.IsRegistered<VisualManager>())
                {
                    BlackcombServiceLocator.Get<VisualManager>().ToggleAllInfoBars(false);
                }
            }));
        }
    }

    /// <summary>
    /// Unlike PlayDeathAnimation, this path never asks for the alternate death and does not call
    /// PlayDeathAnim. Instead it plays deathFX parented to the agent.
    /// </summary>
    public void Die()
    {
        this.SetVisualState(VisualPlayerAgent.VisualState.Dying);

        characterAnimator.OnDeathEvent += new Action(this.OnDeathEventHandler);
        characterAnimator.OnDeathEnd += new Action(this.OnDeathEndHandler);

        Lornetro.SimPlayerAgent simObj = GetSimObject();

        characterAnimator.Die(simObj, false);
        
        StartCoroutine(PlayCharacterFX(characterScriptableObject.characterFX.deathFX, true));
    }

    public void PlayDeathAnimation(bool playAlternateDeath = false)
    {
        this.SetVisualState(VisualPlayerAgent.VisualState.Dying);

        characterAnimator.OnDeathEvent += new Action(this.OnDeathEventHandler);
        characterAnimator.OnDeathEnd += new Action(this.OnDeathEndHandler);
        characterAnimator.Die(GetSimObject(), playAlternateDeath);
        characterAnimator.PlayDeathAnim();
    }

    /// <summary>
    /// Reactivates this object, plus the first Renderer found in it or its children, including
    /// inactive ones. When a death fade control exists, Y is put back to 0 before the fade is
    /// disabled.
    /// </summary>
    public void Revive()
    {
        this.SetVisualState(VisualPlayerAgent.VisualState.Reviving);

        base.gameObject.SetActive(true);
        Renderer meshRenderer = base.gameObject.GetComponentInChildren<Renderer>(true);

        if(meshRenderer != null)
        {
            meshRenderer.gameObject.SetActive(true);
        }

        characterAnimator.Revive();

        StartCoroutine(PlayCharacterFX(characterScriptableObject.characterFX.reviveFX));

        // reset death fade control
        if(deathFadeControl != null)
        {
            this.transform.position = new Vector3(this.transform.position.x, 0f, this.transform.position.z);
            deathFadeControl.enabled = false;
        }
    }

    /// <summary>
    /// Returns false without starting anything when no drop VFX prefab is set.
    /// </summary>
    public bool Drop()
    {
        if(characterScriptableObject.characterFX.dropFX.VFXPrefabObject == null)
            return false;

        StartCoroutine(PlayCharacterFX(characterScriptableObject.characterFX.dropFX, true));
        return true;
    }

    public bool CanSetConditionFreeze()
    {
        if (!simObject.isAlive)
            return false;

        if (CurrentVisualState == VisualPlayerAgent.VisualState.Dead ||
            CurrentVisualState == VisualPlayerAgent.VisualState.Dying ||
            CurrentVisualState == VisualPlayerAgent.VisualState.Reviving)
        {
            return false;
        }

        return true;
    }


    /// <summary>
    /// Uses the same guards as CanSetConditionFreeze, then waits for Idle and checks the Freeze
    /// debuff again at that moment, since it may have been removed while the agent was animating.
    /// </summary>
    public void SetPendingConditionFreeze()
    {
        if (!simObject.isAlive)
            return;

        if(CurrentVisualState == VisualPlayerAgent.VisualState.Dead ||
            CurrentVisualState == VisualPlayerAgent.VisualState.Dying ||
            CurrentVisualState == VisualPlayerAgent.VisualState.Reviving)
        {
            return;
        }

        StartCoroutine(WaitForVisualState(VisualPlayerAgent.VisualState.Idle, delegate ()
        {
            if (simObject.HasConditionDebuff(ConditionType.Freeze, false))
                StartCoroutine(characterAnimator.DelayedFreeze());
        }));
    }

    /// <summary>
    /// Polls once per frame. If the state already matches, the callback runs on the first step
    /// without yielding.
    /// </summary>
    public IEnumerator WaitForVisualState(VisualPlayerAgent.VisualState vs, Action onComplete = null)
    {
        while(CurrentVisualState != vs)
        {
            yield return null;
        }

        if (onComplete != null)
            onComplete();
    }

    /// <summary>
    /// A timeout of 0 or less means no limit. With a timeout of 2, it ends on the first frame where
    /// the state has changed or 2 seconds have passed. Without an animator it ends at once.
    /// </summary>
    public IEnumerator WaitForAnimatorStateChange(float timeout = 0.0f)
    {
        if(characterAnimator != null)
        {
            bool stateChanged = false;

            Action handler = new Action(delegate () {
                stateChanged = true;
            });

            characterAnimator.OnStateChangedSingle += handler;

            float startTime = Time.time;
            while(!stateChanged && (timeout <= 0.0f || (Time.time - startTime) < timeout))
            {
                yield return null;
            }
        }
    }

    /// <summary>
    /// Leaving Reviving for any other state clears isFeigningDeath.
    /// </summary>
    private void SetVisualState(VisualPlayerAgent.VisualState vs)
    {
        if (CurrentVisualState == VisualPlayerAgent.VisualState.Reviving && vs != VisualPlayerAgent.VisualState.Reviving)
            isFeigningDeath = false;

        CurrentVisualState = vs;
    }

    /// <summary>
    /// Tells WaitForHit whether the interaction now playing has hit events to wait for.
    /// </summary>
    private void OnStateChangedInteractionHandler()
    {
        waitingForHit = characterAnimator.CurrentHasHitEvents;
    }

    private void OnDeathEventHandler()
    {
        characterAnimator.OnDeathEvent -= new Action(this.OnDeathEventHandler);
    }

    /// <summary>
    /// Removes itself and marks the agent Dead, which is the state CanSetConditionFreeze rejects.
    /// </summary>
    private void OnDeathEndHandler()
    {
        characterAnimator.OnDeathEnd -= new Action(this.OnDeathEndHandler);

        this.SetVisualState(VisualPlayerAgent.VisualState.Dead);
    }

    /// <summary>
    /// Ignored while an ability animation is queued, so the agent stays Animating between chained
    /// clips.
    /// </summary>
    private void OnStopAnimatingHandler()
    {
        if(characterAnimator != null && !characterAnimator.hasAbilityAnimQueued)
        {
            this.SetVisualState(VisualPlayerAgent.VisualState.Idle);
        }
    }
    
    /// <summary>
    /// Acts only on the last event of the last queued interaction. For example, event 3 of 3 with
    /// queueCount 0 clears the wait, while event 2 of 3 keeps it.
    /// </summary>
    public void OnHitEventHandler(int value, int eventOrder, int eventCount, int queueCount)
    {
        if(eventOrder == eventCount && queueCount <= 0)
        {
            waitingForHit = false;
            characterAnimator.OnHitEvent -= new Action<int, int, int, int>(this.OnHitEventHandler);
        }
    }

    /// <summary>
    /// Faces along the normalized direction from this agent to the current target.
    /// </summary>
    public void OnFaceTargetHandler(float time)
    {
        characterAnimator.TweenToFace((this.currentTarget.transform.position - this.transform.position).normalized, time);
    }

    public void OnMoveHandler(float time)
    {
        characterAnimator.TweenToTarget(this.currentTarget.gameObject, time);
    }

    /// <summary>
    /// One-shot: it unsubscribes before starting the effect, so only the first start tag per
    /// ability reaches the receiver.
    /// </summary>
    public void OnEffectStartHandler(string tag)
    {
        characterAnimator.OnEffectStartEvent -= new Action<string>(this.OnEffectStartHandler);

        characterAnimEventReceiver.StartEffect(tag);
    }

    public void OnEffectStopHandler(string tag)
    {
        characterAnimator.OnEffectStopEvent -= new Action<string>(this.OnEffectStopHandler);
        characterAnimEventReceiver.StopEffect(tag);
    }

    /// <summary>
    /// Activates the object before Swap so the animator runs on an active GameObject.
    /// </summary>
    public void SwapIn()
    {
        this.gameObject.SetActive(true);
        characterAnimator.Swap();

        StartCoroutine(PlayCharacterFX(characterScriptableObject.characterFX.characterSwapFX));
    }

    /// <summary>
    /// Enemies skip the swap VFX but still get the intro sound.
    /// </summary>
    public void IntroBuff()
    {
        Lornetro.SimAgentTypes simAgentType = GetSimObject().agentType;

        if (simAgentType != Lornetro.SimAgentTypes.Enemy)
        {            
            // Note - Use same characterSwap VFX for both intro and swap
            StartCoroutine(PlayCharacterFX(characterScriptableObject.characterFX.characterSwapFX));
        }

        // Character intro SFX
        StartCoroutine(PlayCharacterFX(characterScriptableObject.characterFX.characterIntroSFX));

        this.gameObject.SetActive(true);
        characterAnimator.Intro(simAgentType);
    }

    /// <summary>
    /// The VFX spawns at once; only the audio waits for audioStartDelay. Either part is skipped
    /// when its prefab or source is missing.
    /// </summary>
    public IEnumerator PlayCharacterFX(CFXInfo cfx, bool bParentVFX = false)
    {
        Transform fxPrefab = cfx.VFXPrefabObject;
        GameObject audioSource = cfx.audioSourceObject;

        // spawn the VFX
        VFXManager vfxm = GameplayServiceLocatorHelper.Get<VFXManager>();
        if (vfxm != null && fxPrefab != null)
        {
            vfxm.SpawnVFX(fxPrefab, this, cfx.joint, bParentVFX);
        }

        // play audio
        if (audioSource != null)
        {
            if (cfx.audioStartDelay > 0f)
                yield return new WaitForSeconds(cfx.audioStartDelay);

            AudioManager.Instance.PlaySound(audioSource, transform);
        }
    }

    /// <summary>
    /// Sound-only overload for SFXInfo entries. A delay of 0 or less plays the sound in the same
    /// frame.
    /// </summary>
    public IEnumerator PlayCharacterFX(SFXInfo sfx)
    {
        GameObject audioSource = sfx.audioSourceObject;

        // play audio
        if (audioSource != null)
        {
            if (sfx.audioStartDelay > 0f)
                yield return new WaitForSeconds(sfx.audioStartDelay);

            AudioManager.Instance.PlaySound(audioSource, transform);
        }
    }

    /// <summary>
    /// Does nothing when the character has no sound mapped to this animation.
    /// </summary>
    public void PlayAnimationSFX(CharacterAnimator.AbilityAnimation animationType)
    {
        SFXInfo sfx = characterScriptableObject.characterFX.GetSFXForAnimation(animationType);
        if(sfx != null)
        {
            StartCoroutine(PlayCharacterFX(sfx));
        }
    }

    /// <summary>
    /// Indices at or past the end of the list are ignored.
    /// </summary>
    public void PlaySuccessiveTapSFX(int index)
    {
        if(index < characterScriptableObject.characterFX.successiveTapEffects.Count)
        {
            StartCoroutine(PlayCharacterFX(characterScriptableObject.characterFX.successiveTapEffects[index]));
        }
    }

    public void PlayIntroAnim()
    {
        characterAnimator.PlayAbilityAnimation(CharacterAnimator.AbilityAnimation.Buff_01);
    }

    public void PlayVictoryAnim()
    {
        this.characterAnimator.PlayAbilityAnimation(CharacterAnimator.AbilityAnimation.Victory_buff);

        StartCoroutine(PlayCharacterFX(characterScriptableObject.characterFX.victorySFX));
    }

    public void PlayRunInOut(bool isRunIn)
    {
        characterAnimator.RunInOut(isRunIn);
    }

    /// <summary>
    /// Covers this object and all child animators, including inactive ones.
    /// </summary>
    public void StoreDefaultPosition()
    {
        CharacterAnimator[] childAnimators = GetComponentsInChildren<CharacterAnimator>(true);

        for(int i = 0; i < childAnimators.Length; ++i)
        {
            childAnimators[i].StoreDefaultPosition();
        }
    }
}
