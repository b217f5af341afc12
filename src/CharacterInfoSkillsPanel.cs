/*
 * Declares no members, so it behaves exactly like InventorySkillStatsPanel.
 */
using UnityEngine;

using Lornetro;

public class CharacterInfoSkillsPanel : InventorySkillStatsPanel
{
    
}
