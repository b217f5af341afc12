/*
 * Runs a pop-out panel of up to three avatars for choosing which of a player challenger's agents
 * is controlled. Index 0 of playerSwapperElements is the current selection, and indices 1 and 2
 * hold the others when initialized. ConfigureSwapper fills the slots and enables or disables the
 * panel; OnClick toggles AnimateOpen and AnimateClose. A valid avatar tap swaps that element into
 * index 0, and ClosePanelAndNotify then tells GameplayInputManager, plays a pulse and closes
 * through EndSwap. isOpen changes only in tween completion callbacks, and isSwapping blocks taps
 * until the close finishes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Lornetro;
using DG.Tweening;
using GARLETOR;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

public class PlayerSwapper : MonoBehaviour
{
    [RagTag("Avatar_Slot_1")]
    private Transform slotOne;

    [RagTag("Avatar_Slot_2")]
    private Transform slotTwo;

    [RagTag("Avatar_Slot_3")]
    private Transform slotThree;

    [RagTag("Swapper_Background")]
    private UISprite backgroundSprite;

    [SerializeField]
    private GameObject eddieSwitchAlert;

    [SerializeField]
    private float animationTime = 0.2f;

    [SerializeField]
    private Ease easeType = Ease.InExpo;

    /// <summary>
    /// Every method below indexes 0, 1 and 2 directly, so this list needs at least three entries.
    /// </summary>
    [SerializeField]
    private List<PlayerSwapperElement> playerSwapperElements = new List<PlayerSwapperElement>(3);

    /// <summary>
    /// Set by NotifySim only after the alert has been shown. From then on CanShowAlert refuses
    /// until ResetAlert clears it.
    /// </summary>
    private bool beenSwappedAfterAlert;

    private bool alertBeenShowed;

    /// <summary>
    /// Target heights for backgroundSprite; the open and close tweens animate toward them.
    /// </summary>
    private int backgroundOpenSize;

    private int backgroundClosedSize;

    private BlackUnitySim unitySim;

    private VisualManager visualManager;

    private TargetPicker targetPicker;

    private VisualPlayerAgent localAgent;

    private PlayerSwapperElement firstAvatar;

    private PlayerSwapperElement secondAvatar;

    private PlayerSwapperElement thirdAvatar;

    private UnityEngine.Collider panelCollider;

    private bool isOpen;

    /// <summary>
    /// Set by SwapSelection and cleared in NotifySim; it decides whether closing notifies the sim.
    /// </summary>
    private bool selectionChanged;

    /// <summary>
    /// Set when a tap is accepted and cleared in OnPanelClose, so a second tap during the pulse or
    /// close animation is ignored.
    /// </summary>
    private bool isSwapping;

    /// <summary>
    /// Set true only on InitializeSwapper's enabled path; OnClick and SimulateTap require it.
    /// </summary>
    private bool canSwap;

    private bool isEnabled;

    public bool IsEnabledOverride { get; set; }

    public bool clickBlockedOverride { get; set; }

    public bool PermanentDisabled { get; set; }

    /// <summary>
    /// Looked up once and cached. InitializeSwapper relies on this getter filling unitySim before
    /// it reads the field directly.
    /// </summary>
    private BlackUnitySim TheUnitySim
    {
        get
        {
            if (unitySim == null)
            {
                unitySim = GameplayServiceLocatorHelper.Get<BlackUnitySim>();
            }
            return unitySim;
        }
    }

    private VisualManager TheVisualManager
    {
        get
        {
            if (visualManager == null)
            {
                visualManager = GameplayServiceLocatorHelper.Get<VisualManager>();
            }
            return visualManager;
        }
    }

    private TargetPicker TheTargetPicker
    {
        get
        {
            if (targetPicker == null)
            {
                targetPicker = GameplayServiceLocatorHelper.Get<GameplayInputManager>().TargetPicker;
            }
            return targetPicker;
        }
    }

    public PlayerSwapperElement CurrentSelection => playerSwapperElements[0];

    public bool IsOpen => isOpen;

    public bool IsEnabled => isEnabled;

    private void Awake()
    {
        // Defaults to true so Enable works unless some caller clears it.
        IsEnabledOverride = true;
        panelCollider = GetComponent<UnityEngine.Collider>();
    }

    public void ResetAlert()
    {
        beenSwappedAfterAlert = false;
        alertBeenShowed = false;
        eddieSwitchAlert.SetActive(value: false);
    }

    /// <summary>
    /// Calling again with the same agent refreshes the existing elements first. With currentPlayer
    /// false, the agent is only recorded.
    /// </summary>
    public void ConfigureSwapper(VisualPlayerAgent agent, bool currentPlayer = true)
    {
        if (localAgent != null && agent == localAgent)
        {
            UpdateSwapperElements();
        }
        localAgent = agent;
        if (currentPlayer)
        {
            InitializeSwapper(agent);
            SortSprites();
        }
    }

    public bool CanShowAlert()
    {
        return !eddieSwitchAlert.activeSelf && !beenSwappedAfterAlert;
    }

    public void ShowAlert()
    {
        if (CanShowAlert())
        {
            eddieSwitchAlert.SetActive(value: true);
            alertBeenShowed = true;
        }
    }

    private void InitializeSwapper(VisualPlayerAgent agent)
    {
        SimPlayerChallenger playerChallengerForAgent = TheUnitySim.GetPlayerChallengerForAgent(agent.GetSimObject());
        // Fewer than two agents, or an active replay, disables the panel permanently; Enable then
        // refuses from now on.
        if (playerChallengerForAgent.eddieAgents.Count <= 1 || unitySim.IsReplayActive)
        {
            PermanentDisable();
            return;
        }
        // A wrong agent type, silence or root only disables the panel, so a later call can enable
        // it again.
        if (agent.GetSimObject().agentType != AgentTypeDefinition.PlayerEddieType || agent.simObject.HasConditionDebuff("silence", false) || agent.simObject.HasConditionDebuff("rooted", false))
        {
            Disable();
        }
        else
        {
            Enable();
            canSwap = true;
            // Three or more agents give an open height of 310, otherwise 190; the closed height is
            // 45.
            int openHeight = ((playerChallengerForAgent.eddieAgents.Count > 2) ? 310 : 190);
            SetBackgroundHeight(openHeight, 45);
            if (isOpen)
            {
                SortSprites();
            }
            if (playerSwapperElements.Count > 0)
            {
                VisualPlayerAgent visualObject = TheVisualManager.GetVisualObject(playerChallengerForAgent.GetEddieAgent().GetObjectId()) as VisualPlayerAgent;
                playerSwapperElements[0].Initialize(visualObject, OnAvatarClick);
            }
            // Each non-current agent goes into the first uninitialized slot from 1 + assignedCount
            // onward. Example: three agents with currentEddieIndex 1 puts agent 0 in slot 1, skips
            // agent 1 and puts agent 2 in slot 2. Slots that are already initialized are left
            // unchanged.
            int assignedCount = 0;
            for (int i = 0; i < playerChallengerForAgent.eddieAgents.Count; i++)
            {
                if (i == playerChallengerForAgent.currentEddieIndex)
                {
                    continue;
                }
                for (int j = 1 + assignedCount; j < playerChallengerForAgent.eddieAgents.Count; j++)
                {
                    if (!playerSwapperElements[j].IsInitialized)
                    {
                        VisualPlayerAgent otherVisualObject = TheVisualManager.GetVisualObject(playerChallengerForAgent.eddieAgents[i].GetObjectId()) as VisualPlayerAgent;
                        playerSwapperElements[j].Initialize(otherVisualObject, OnAvatarClick);
                        assignedCount++;
                        break;
                    }
                }
            }
        }
    }

    private void SetBackgroundHeight(int openHeight, int closedHeight)
    {
        backgroundOpenSize = openHeight;
        backgroundClosedSize = closedHeight;
    }

    public void OnAvatarClick(PlayerSwapperElement element)
    {
        // Ignores taps while a swap is running or the panel is disabled.
        if (isSwapping || !IsEnabled)
        {
            return;
        }
        if (ShouldSwap(element))
        {
            isSwapping = true;
            // The tapped element moves to index 0, and the former selection takes the tapped
            // element's index.
            SwapSelection(playerSwapperElements, playerSwapperElements.IndexOf(element), 0);
            ClosePanelAndNotify();
            return;
        }
        element.PlayDisabledTapTween();
    }

    public bool ShouldSwap(PlayerSwapperElement avatar)
    {
        // Refuses the current selection, a dead agent, or one whose cooldown has not run out.
        if (playerSwapperElements[0] == avatar || !avatar.agent.isAlive || avatar.agent.CurrentCoolDown > 0)
        {
            return false;
        }
        return true;
    }

    public void SwapSelection(IList<PlayerSwapperElement> list, int indexA, int indexB)
    {
        selectionChanged = true;
        PlayerSwapperElement value = list[indexA];
        list[indexA] = list[indexB];
        list[indexB] = value;
        TheVisualManager.ForceAdjustPanels();
    }

    public void OnClick()
    {
        if (!clickBlockedOverride)
        {
            if (playerSwapperElements.Count > 1 && canSwap && isEnabled)
            {
                if (!isOpen)
                {
                    AnimateOpen();
                }
                else
                {
                    AnimateClose();
                }
                // A real click sends this event whether it opens or closes the panel; a blocked
                // click sends TAP instead.
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.CLICK_OUTSIDE_CREATE_CIRCLE_MENU, string.Empty);
            }
        }
        else
        {
            BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.TAP, string.Empty);
        }
    }

    /// <summary>
    /// Acts only when the requested state differs from the current one, and sets the click block
    /// only in that case.
    /// </summary>
    public void SimulateTap(bool bOpen, bool blockInput)
    {
        if (playerSwapperElements.Count > 1 && canSwap && isEnabled)
        {
            clickBlockedOverride = blockInput;
            if (!isOpen && bOpen)
            {
                AnimateOpen();
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.PLAYER_MENU_OPENED, string.Empty);
            }
            else if (isOpen && !bOpen)
            {
                AnimateClose();
                BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.CLICK_OUTSIDE_CREATE_CIRCLE_MENU, string.Empty);
            }
        }
    }

    private void AnimateOpen()
    {
        Sequence sequence = DOTween.Sequence();
        // The panel collider stays off during the tween so taps cannot toggle the panel
        // mid-animation. The completion callback turns it back on.
        panelCollider.enabled = false;
        // This tween is not joined to the sequence; it runs alongside it for the same
        // animationTime.
        playerSwapperElements[0].cachedTransform.DOMove(slotOne.position, animationTime).SetEase(easeType);
        if (playerSwapperElements[1].IsInitialized)
        {
            Tween slotTwoTween = playerSwapperElements[1].cachedTransform.DOMove(slotTwo.position, animationTime).SetEase(easeType);
            sequence.Join(slotTwoTween);
        }
        if (playerSwapperElements[2].IsInitialized)
        {
            Tween slotThreeTween = playerSwapperElements[2].cachedTransform.DOMove(slotThree.position, animationTime).SetEase(easeType);
            sequence.Join(slotThreeTween);
        }
        // The height tween passes floats through this setter, which floors them to whole pixels.
        Tween backgroundTween = DOTween.To(delegate(float x)
        {
            backgroundSprite.height = Mathf.FloorToInt(x);
        }, backgroundSprite.height, backgroundOpenSize, animationTime).SetEase(easeType);
        sequence.Join(backgroundTween).OnComplete(delegate
        {
            OnPanelOpen();
            panelCollider.enabled = true;
            isOpen = true;
        });
        sequence.Play();
    }

    private void OnPanelOpen()
    {
        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.PLAYER_MENU_OPENED, string.Empty);
        ToggleItemColliders(enabled: true);
    }

    private void OnPanelClose()
    {
        BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.PLAYER_MENU_CLOSED, string.Empty);
        panelCollider.enabled = true;
        isSwapping = false;
    }

    private void ClosePanelAndNotify()
    {
        // On a change, the sim is notified, the new selection pulses, and EndSwap closes the
        // panel. Otherwise the panel just closes.
        if (selectionChanged)
        {
            NotifySim();
            BlackcombServiceLocator.Get<BlackcombTutorialManager>().SendTutorialEvent(TutorialEvents.PLAYER_MENU_CHANGED, string.Empty);
            AnimateSelection(CurrentSelection, EndSwap);
        }
        else
        {
            ClosePanel();
        }
    }

    private void ClosePanel()
    {
        // Every branch ends in AnimateClose; sprite depths are re-sorted only when slot 1 is in
        // use.
        if (playerSwapperElements[1].IsInitialized)
        {
            if (playerSwapperElements[2].IsInitialized)
            {
                SortSprites();
                AnimateClose();
                return;
            }
            SortSprites();
            AnimateClose();
        }
        else
        {
            AnimateClose();
        }
    }

    private void EndSwap()
    {
        ClosePanel();
        TheTargetPicker.RefreshAffinityVisuals();
    }

    private void SortSprites()
    {
        // Depths 3, 2, 1 put the current selection on top when the avatars stack at slot one.
        playerSwapperElements[0].SetDepth(3);
        if (playerSwapperElements[1].IsInitialized)
        {
            playerSwapperElements[1].SetDepth(2);
        }
        if (playerSwapperElements[2].IsInitialized)
        {
            playerSwapperElements[2].SetDepth(1);
        }
    }

    /// <summary>
    /// Every element moves to slotOne's position so the others stack under the selection. Disable
    /// passes animate false for a zero-length close.
    /// </summary>
    private void AnimateClose(bool animate = true)
    {
        float duration = (animate ? animationTime : 0f);
        // Item colliders go off first so avatars cannot be tapped while collapsing.
        ToggleItemColliders(enabled: false);
        Tween tween = playerSwapperElements[0].cachedTransform.DOMove(slotOne.position, duration);
        Sequence sequence = DOTween.Sequence().Append(tween);
        if (playerSwapperElements[1].IsInitialized)
        {
            sequence.Join(playerSwapperElements[1].cachedTransform.DOMove(slotOne.position, duration));
        }
        if (playerSwapperElements[2].IsInitialized)
        {
            sequence.Join(playerSwapperElements[2].cachedTransform.DOMove(slotOne.position, duration));
        }
        Tween backgroundTween = DOTween.To(delegate(float x)
        {
            backgroundSprite.height = Mathf.FloorToInt(x);
        }, backgroundSprite.height, backgroundClosedSize, duration);
        sequence.Join(backgroundTween).SetEase(easeType).OnComplete(delegate
        {
            isOpen = false;
            OnPanelClose();
        });
        sequence.Play();
    }

    private void AnimateSelection(PlayerSwapperElement avatar, Action OnFinished)
    {
        // Two Yoyo loops of 0.1 seconds scale the avatar to 1.1 and back, 0.2 seconds in all,
        // before the callback runs.
        avatar.transform.DOScale(1.1f, 0.1f).SetLoops(2, LoopType.Yoyo).OnComplete(delegate
        {
            OnFinished();
        });
    }

    private void NotifySim()
    {
        // Cleared first so a later close without a new swap does not notify again.
        selectionChanged = false;
        GameplayServiceLocatorHelper.Get<GameplayInputManager>().SwapMainAgent(CurrentSelection.agentId);
        if (alertBeenShowed)
        {
            beenSwappedAfterAlert = true;
        }
    }

    public void ToggleItemColliders(bool enabled)
    {
        playerSwapperElements[0].cachedCollider.enabled = enabled;
        if (playerSwapperElements[1].IsInitialized)
        {
            playerSwapperElements[1].cachedCollider.enabled = enabled;
        }
        if (playerSwapperElements[2].IsInitialized)
        {
            playerSwapperElements[2].cachedCollider.enabled = enabled;
        }
    }

    private void PermanentDisable()
    {
        PermanentDisabled = true;
        Disable();
    }

    public void Disable()
    {
        // An open panel is snapped shut without animation before the GameObject is deactivated.
        if (IsOpen)
        {
            AnimateClose(animate: false);
        }
        isEnabled = false;
        base.gameObject.SetActive(value: false);
    }

    public void Enable()
    {
        // Refuses when the override is off, the panel is permanently disabled, or the sim is in
        // autoplay.
        if (!IsEnabledOverride || PermanentDisabled || TheUnitySim.IsAutoplay)
        {
            return;
        }
        isEnabled = true;
        base.gameObject.SetActive(value: true);
    }

    public void UpdateSwapperElements()
    {
        for (int i = 0; i < playerSwapperElements.Count; i++)
        {
            if (playerSwapperElements[i].IsInitialized)
            {
                playerSwapperElements[i].Configure();
            }
        }
    }

    public void ResetSwapperElements()
    {
        // Slot 0 is deactivated unconditionally; the other slots are deactivated only if
        // initialized.
        playerSwapperElements[0].Deactivate();
        if (playerSwapperElements[1].IsInitialized)
        {
            playerSwapperElements[1].Deactivate();
        }
        if (playerSwapperElements[2].IsInitialized)
        {
            playerSwapperElements[2].Deactivate();
        }
    }

    public void SetClickOverridesForElements(bool bEnableOverride)
    {
        // Blocks clicks on the panel itself and on each element, so taps reach neither.
        clickBlockedOverride = bEnableOverride;
        for (int i = 0; i < playerSwapperElements.Count; i++)
        {
            playerSwapperElements[i].clickBlockedOverride = bEnableOverride;
        }
    }
}
