/*
 * Gives each ability slot its kind: basic and energy abilities for past, present and future, plus
 * special and passive. It also holds an action that takes a character ability's view model.
 */
using UnityEngine;
using System;

public partial class AbilitySlot
{
    // Which of a character's abilities the slot shows.
    public enum AbilitySlotType
    {
        BASIC_PAST,
        BASIC_PRESENT,
        BASIC_FUTURE,
        ENERGY_PAST,
        ENERGY_PRESENT,
        ENERGY_FUTURE,
        SPECIAL,
        PASSIVE,
    }

    [SerializeField]
    private AbilitySlotType type;

    Action<CharacterAbilityViewModel> onClickCharacterAbilityAction;
}
