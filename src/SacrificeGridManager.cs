/*
 * Builds a fixed set of pooled character slots under a UIGrid and tracks which characters are
 * placed in them for sacrifice. Configure spawns SacrificeVars.maxSacrifices slots, wires each
 * slot's reset and configure events and its button callbacks, and must run before the other public
 * methods, since they all read characterSlots. AddSacrificeCharacter and RemoveSacrificeCharacter
 * set or clear a slot's Model. eddieCount rises on each added EDDIE and falls when a slot reports
 * a reset, so the last ones cannot be offered. GetSacrificeCharacters collects the DTOs of
 * occupied slots, and ResetAndDespawnSlots returns every slot to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PathologicalGames;
using online.common.services.itemtx;
using TalviNia;
using Lornetro;

[RequireComponent(typeof(UIGrid))]
public class SacrificeGridManager : MonoBehaviour
{
    UIGrid grid;
    UIWidget widget;
    CharacterSlot[] characterSlots;

    public event Action<PlayerCharacterViewModel> OnSlotReset;
    public event Action<PlayerCharacterViewModel> OnSlotSetup;
    public event Action<PlayerCharacterViewModel> OnSelectCancel;

    /// <summary>
    /// EDDIE characters added through AddSacrificeCharacter, minus those reported back through
    /// OnSlotResetCalled; Configure sets it back to zero.
    /// </summary>
    int eddieCount;

    void OnEnable()
    {
        grid = GetComponentInChildren<UIGrid>();
        widget = GetComponent<UIWidget>();
    }

    void Update()
    {
        UpdateGridScale();
    }

    /// <summary>
    /// Runs every frame from Update: a width of 760 gives a grid scale of 0.78, while 800 or more
    /// gives 1.
    /// </summary>
    void UpdateGridScale()
    {
        if (widget != null && grid != null)
        {
            grid.transform.localScale = widget.width < 800 ? new Vector3(0.78f, 0.78f, 1) : new Vector3(1, 1, 1);
        }
    }

    public void Configure()
    {
        eddieCount = 0;
        // The array length is fixed here, so the number of slots only changes when Configure runs
        // again.
        characterSlots = new CharacterSlot[SacrificeVars.maxSacrifices];
        for (int i = 0; i < SacrificeVars.maxSacrifices; ++i)
        {
            // Scale and position are set explicitly so a reused pooled instance does not keep
            // values from its earlier use.
            var slot = PoolManager.Pools["Pool"].Spawn("ItemSlotPrefab", grid.transform);
            slot.localScale = Vector3.one;
            slot.localPosition = Vector3.zero;
            var handler = slot.GetComponent<CharacterSlot>();
            handler.Initialize();
            handler.OnSlotReset += OnSlotResetCalled;
            // This adds the delegate list of OnSlotSetup as it is at this moment, so handlers must
            // subscribe to OnSlotSetup before Configure runs to be forwarded.
            handler.OnSlotConfigure += OnSlotSetup;

            var button = slot.GetComponent<ClickPressAudioButton>();
            // A click resets the slot through the handler, and a press goes to OnPressSlot.
            EventDelegate.Add(button.onClick, handler.Reset);
            EventDelegate.Add(button.onPress, handler.OnPressSlot);
            characterSlots[i] = handler;
        }
        // Lays out the newly spawned children, which were all placed at the grid origin above.
        grid.Reposition();
        grid.enabled = true;
    }

    /// <summary>
    /// Decrements the EDDIE count before forwarding, so listeners of OnSlotReset already see the
    /// updated count.
    /// </summary>
    public void OnSlotResetCalled(PlayerCharacterViewModel character)
    {
        if (character.AgentType == CharacterType.EDDIE)
            eddieCount--;

        if (OnSlotReset != null)
            OnSlotReset(character);
    }

    public void ResetAndDespawnSlots()
    {
        for (int i = 0; i < characterSlots.Length; ++i)
        {
            var slot = characterSlots[i];
            // Occupied slots are cleared before their handlers are detached and the slot goes back
            // to the pool, so a later reuse of the pooled object does not call into this manager.
            if (slot.IsDisplayingChar)
                slot.ResetSlot(false);
            slot.OnSlotReset -= OnSlotResetCalled;
            slot.OnSlotConfigure -= OnSlotSetup;
            PoolManager.Pools["Pool"].Despawn(slot.transform);
        }
    }

    /// <summary>
    /// Unlike ResetAndDespawnSlots, the slots stay spawned and subscribed; only occupied ones are
    /// reset.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < characterSlots.Length; ++i)
        {
            var slot = characterSlots[i];
            if (slot.IsDisplayingChar)
                slot.Reset();
        }
    }

    public void ShowFullSlotsWarning()
    {
        ScreenManager.Instance.PushScreen<GenericPopupThree>().FillTemp(LocManager.Instance.GetLocString("IdCantRoll"), LocManager.Instance.GetSubstitutedLocString("IdSacrificeFull", new string[] { "max_sacrifices" }, new object[] { SacrificeVars.maxSacrifices }, true), false, "IdOk", null, false);
    }

    public void AddSacrificeCharacter(PlayerCharacterViewModel character)
    {
        // The limit is one less than the total count, e.g. a total of 3 gives 2, so with two EDDIE
        // characters already placed, a third is refused.
        var gameIterationCharacterLimit = InventoryTools.GetAllEddiesCountWithOverflow(GameLoader.DataManager) - 1;

        if (character.AgentType == CharacterType.EDDIE && eddieCount >= gameIterationCharacterLimit)
        {
            // Closing the popup raises OnSelectCancel with the refused character so the caller can
            // undo its selection.
            ScreenManager.Instance.PushScreen<GenericPopupThree>().Fill("IdError", "IdCanNotSacrificeLastEddie", true, "IdOk", () => { if (OnSelectCancel != null) OnSelectCancel(character); }, false);
        }
        else
        {
            var slotIndex = FindEmptyCharacterSlot();
            characterSlots[slotIndex].Model = character;
            if (character.AgentType == CharacterType.EDDIE)
                eddieCount++;
        }
    }

    public void RemoveSacrificeCharacter(PlayerCharacterViewModel character)
    {
        // -2 is the not-found value of FindSlotWithCharacter.
        var slotIndex = FindSlotWithCharacter(character.ItemInstanceId);
        if (slotIndex != -2)
        {
            characterSlots[slotIndex].Model = null;
        }
    }

    int FindSlotWithCharacter(long charItemInstanceId)
    {
        for (int i = 0; i < characterSlots.Length; ++i)
        {
            // Matches on ItemInstanceId and returns the first occupied slot that holds it.
            if (characterSlots[i].IsDisplayingChar && characterSlots[i].Model.ItemInstanceId == charItemInstanceId)
            {
                return i;
            }
        }
        return -2;
    }

    int FindEmptyCharacterSlot()
    {
        for (int i = 0; i < characterSlots.Length; ++i)
        {
            if (!characterSlots[i].IsDisplayingChar)
            {
                return i;
            }
        }
        // -1 means every slot is occupied.
        return -1;
    }

    /// <summary>
    /// The DTOs come back in slot order, skipping empty slots.
    /// </summary>
    public List<ItemInstanceDTO> GetSacrificeCharacters()
    {
        List<ItemInstanceDTO> results = new List<ItemInstanceDTO>();

        for (int i = 0; i < characterSlots.Length; ++i)
        {
            if (characterSlots[i].IsDisplayingChar)
            {
                results.Add(characterSlots[i].Model.ItemDTO);
            }
        }
        return results;
    }
}
