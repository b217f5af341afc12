/*
 * Shows a character slot's computed sacrifice value on a UILabel, after a fixed prefix string,
 * whenever the parent CharacterSlot is configured or reset. It subscribes only when LocManager
 * exists and a parent slot is found; otherwise the label is never updated.
 */
using Lornetro;
using blackcomb.common.services.inventory;
using TalviNia;
using TalviNia.Tags;

using System.Text;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SetDeltaSacrificeValueLabel : MonoBehaviour
{
    private UILabel label;
    private SacrificeWheel sacrificeWheel;

    private CharacterSlot slot;

    void OnEnable()
    {
        if (LocManager.Exists)
        {
            label = GetComponent<UILabel>();

            slot = GetComponentInParent<CharacterSlot>();

            if (slot != null)
            {
                slot.OnSlotConfigure += OnDataChanged;
                slot.OnSlotReset += OnValueRemoved;
            }
        }
    }

    void OnDisable()
    {
        if (slot != null)
        {
            slot.OnSlotConfigure -= OnDataChanged;
            slot.OnSlotReset -= OnValueRemoved;
        }
    }

    private void OnDataChanged(PlayerCharacterViewModel model)
    {
        // SacrificeHelper computes the value from the model's level, max level and star level, the
        // skill shard count read from the item's meta, and its base sacrifice value.
        int sacValue = SacrificeHelper.CalculateSacrificeValue(model.Level, model.MaxLevel, (int)model.StarLevel, SacrificeHelper.GetSkillShardCount(model.ItemDTO.meta), model.SacrificeValue);

        StringBuilder finalString = new StringBuilder();
        finalString.Append(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rmi"));
        finalString.Append(sacValue.ToString());

        label.text = finalString.ToString();
    }

    private void OnValueRemoved(PlayerCharacterViewModel model)
    {
        int sacValue = SacrificeHelper.CalculateSacrificeValue(model.Level, model.MaxLevel, (int)model.StarLevel, SacrificeHelper.GetSkillShardCount(model.ItemDTO.meta), model.SacrificeValue);
        
        StringBuilder finalString = new StringBuilder();
        // Reset uses the same calculation as configure. Only the prefix string differs, so the
        // label shows the removed character's value with a different lead-in.
        finalString.Append(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rmj"));
        finalString.Append(sacValue.ToString());

        label.text = finalString.ToString();
    }
}
