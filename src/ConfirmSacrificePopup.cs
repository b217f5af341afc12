/*
 * Shows the characters picked for sacrifice in a fixed set of slots, marks each one that has skill
 * shards, and runs a stored callback when OK is pressed. Configure must run first: it fills the
 * slots and stores the callback, and OnSacrifice uses that callback once. Tapping a slot opens
 * CharacterInfoPopup on top. When a screen above this one is popped, OnReturn refreshes the
 * currency overlay.
 */
using System;
using System.Collections.Generic;
using TalviNia.Tags;
using Lornetro;
using UnityEngine;
using blackcomb.common.services.inventory;

public class ConfirmSacrificePopup : BlackcombScreen
{
    [SerializeField] private CharacterView[] views;
    [SerializeField] private GameObject[] shardSprites;
    [SerializeField] private GameObject onPressAudioSource;
    private Action buttonCallback;
    
    public void Configure(Action onSacrifice, List<online.common.services.itemtx.ItemInstanceDTO> characters)
    {
        buttonCallback = onSacrifice;
        // Slot i gets character i, so the list must not be longer than views or shardSprites.
        for (int i = 0; i < characters.Count; i++)
        {
            this.views[i].gameObject.SetActive(true);
            SimCharacterDefinition chardef = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, (int)characters[i].itemDef_id) as SimCharacterDefinition;
            CharacterViewModel characterViewModel = new CharacterViewModel(chardef, characters[i].level);
            this.views[i].Configure(characterViewModel);
            // The shard marker appears only when SacrificeHelper counts at least one skill shard
            // in the item's meta.
            bool isShardAvailable = SacrificeHelper.GetSkillShardCount(characters[i].meta) > 0;
            this.shardSprites[i].SetActive(isShardAvailable);
        }
        // Leftover slots are hidden so a reused popup shows no stale characters. For example, 2
        // characters in 4 slots hides slots 2 and 3.
        for(int j = characters.Count; j < views.Length; j++)
        {
            this.views[j].gameObject.SetActive(false);
            this.shardSprites[j].SetActive(false);
        }
    }
    
    public void OnPressSlot(CharacterViewModel model)
    {
        if (model == null)
        {
            return;
        }
        if (this.onPressAudioSource != null && Singleton<AudioManager>.Exists)
        {
            Singleton<AudioManager>.Instance.PlaySound(this.onPressAudioSource, base.transform);
        }
        // The model from the pressed slot is passed to CharacterInfoPopup, with true as its second
        // argument.
        ScreenManager.Instance.PushScreen<CharacterInfoPopup>().Configure(model, true);
    }
    
    [RagTagButton("Ok_Btn")]
    public void OnSacrifice()
    {
        if (!gameObject.activeSelf)
            return;
        // The popup is popped before the callback runs.
        OnCloseClick();
        if (buttonCallback != null)
            buttonCallback();
        // Clearing the callback makes any later press do nothing until Configure stores a new one.
        buttonCallback = null;
    }
    
    [RagTagButton("Cancel_Btn")]
    public void OnCloseClick()
    {
        ScreenManager.Instance.PopScreen<ConfirmSacrificePopup>();
    }
    
    public override void OnReturn(UIScreen fromScreen)
    {
        base.OnReturn(fromScreen);
        CurrencyOverlayScreen.UpdateSocialDisplay(false, true);
    }
}
