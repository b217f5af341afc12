/*
 * Builds ModifierViewModel lists from modifier definitions and inventory item instances.
 * GetPlayerModifiers reads the player-type modifier definitions and the item instances
 * InventoryTools returns for slot 1006L, drops instances whose expiry time is before the server
 * time, and pairs each remaining instance with the definition keyed by its item definition id.
 * GetModifiersForQuest wraps the quest's own modifiers with no instance and can append the player
 * modifiers after them.
 */
using Lornetro;
using online.common.services.itemtx;
using System.Collections.Generic;

public class ModifierService
{
    private SimDataManager simDataManager;

    public SimDataManager DataManager
    {
        get
        {
            return GameLoader.DataManager;
        }
    }

    public System.DateTime? ServerTime
    {
        get
        {
            return BlackcombOnlineManager.Instance.Client.HealthcheckClient.HealthCheck.serverTime;
        }
    }

    public List<ModifierViewModel> GetPlayerModifiers()
    {
        Dictionary<int, SimTunableObject> modifierDefinitions = DataManager.GetAllTunableObjectsOfType(SimDataTypes.Modifier, (int)SimModifierDefinition.Type.Player);
        List<ItemInstanceDTO> playerModifierInstances = InventoryTools.GetItemInstancesBySlot(1006L);
        List<ModifierViewModel> result = new List<ModifierViewModel>();

        //Clear out expired instances
        for (int i = playerModifierInstances.Count - 1; i >= 0; i--)
        {
            // Walking backwards keeps the remaining indices valid after a removal; instances with
            // no expiry time are never removed.
            if (playerModifierInstances[i].expiryTime != null)
            {
                // If ServerTime is null the lifted comparison is false, so nothing expires.
                if (playerModifierInstances[i].expiryTime < ServerTime)
                    playerModifierInstances.Remove(playerModifierInstances[i]);
            }
        }

        for (int i = 0; i < playerModifierInstances.Count; i++)
        {
            int key = (int)playerModifierInstances[i].itemDef_id;
            // An item definition id missing from the definitions throws KeyNotFoundException; a
            // definition of another type becomes null through the as cast.
            SimModifierDefinition modder = modifierDefinitions[key] as SimModifierDefinition;
            ModifierViewModel viewMod = new ModifierViewModel(modder, playerModifierInstances[i]);
            result.Add(viewMod);
        }
        return result;
    }

    public List<ModifierViewModel> GetModifiersForQuest(SimQuestDefinition questDef, bool includePlayerModifiers = false)
    {
        List<ModifierViewModel> result = new List<ModifierViewModel>();
        for (int i = 0; i < questDef.Modifiers.Length; i++)
        {
            // Quest modifiers have no item instance, so null is passed.
            result.Add(new ModifierViewModel(questDef.Modifiers[i], null));
        }
        if (includePlayerModifiers)
            result.AddRange(GetPlayerModifiers());
        return result;
    }
}
