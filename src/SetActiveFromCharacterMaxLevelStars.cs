using System.Collections.Generic;
using Lornetro;
using online.common.services.itemtx;
using TalviNia;
using UnityEngine;

/// <summary>
/// Add this script to a GameObject that is a direct child of a TableFormatter that has a CharacterInstancesContext as its table builder.
/// GameObject will be set active only if CharacterInstanceData of the character at the index is 
/// at max level and character data is 5* max star.
/// </summary>
public class SetActiveFromCharacterMaxLevelStars : MonoBehaviour
{
	private CharacterInstContext context;
    public List<GameObject> activeIfMaxed = new List<GameObject>();
    public List<GameObject> inactiveIfMaxed = new List<GameObject>();

    private void OnEnable()
    {
        context = GetComponentInParent<CharacterInstContext>();
        context.DataChanged += HandleDataChanged;
        HandleDataChanged();
    }

    private void OnDisable()
    {
        context.DataChanged -= HandleDataChanged;
    }

    private void HandleDataChanged()
    {
        bool maxed = false;
        if (context.Data != null && context.InstanceDTO != null && GameAccountManager.Exists)
        {
			var inst = InventoryTools.GetAllCharacters().Find(inst2 => inst2.id == context.InstanceDTO.id);
			maxed = inst != null && inst.level == context.Data.MaxLevel;


            var charDef = inst == null ? null : GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, (int)inst.itemDef_id) as SimCharacterDefinition;
            maxed = maxed && charDef.starLevel >= 5;
        }
        if(maxed)
        {
            GetComponentInParent<GameRewardsScreen>().OnFinishedXPChildren();
        }
        activeIfMaxed.ForEach(g => g.SetActive(maxed));
        inactiveIfMaxed.ForEach(g => g.SetActive(!maxed));
    }
}
