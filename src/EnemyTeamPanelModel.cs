using System.Collections.Generic;
using Lornetro;
using System;
using System.Linq;
using UnityEngine;



/// <summary>
/// Implements the model for the enemy side of the war battle mode party screen.
/// </summary>
partial class EnemyTeamPanelModel : TeamPanel.IModel
{
    private TeamSelectionScreen teamSelectionScreen;

    public EnemyTeamPanelModel(SimQuestDefinition questSimDef, TeamSelectionScreen teamSelectionScreen = null)
    {
        this.questSimDef = questSimDef;
        this.teamSelectionScreen = teamSelectionScreen;
    }

    public override int GetPartyCost(TeamPanel panel)
    {
        return 0;       // no party cost for enemies.
    }

    public int GetBattlesCount()
    {
        return questSimDef.Battles.Count;
    }

    public override void LoadCharactersData(TeamPanel panel, int battleIndex = -1, bool showBossMarker = true)
    {
        var battleLines = new List<SimBattleLineDefinition>();

        if (battleIndex == -1)
        {
            battleIndex = questSimDef.Battles.Count - 1;
        }

        var battleId = questSimDef.Battles[battleIndex].id;

        foreach (var battleLine in questSimDef.BattleLines)
        {
            if (battleLine.battleId == battleId)
            {
                battleLines.Add(battleLine);
            }
        }

        // sorting the list by star level
        battleLines.Sort((a, b) =>
        {
            // star level sorting
            int compareResult = b.Character.starLevel.CompareTo(a.Character.starLevel);
            if (compareResult != 0)
            {
                return compareResult;
            }

            // level sorting
            return b.level.CompareTo(a.level);
        });

        int slotIndex = 0;
		var locatorPositions = new List<int>(); // Used to track locator slot usage. We only need one instance of an enemy to occupy a given locator slot.

        foreach (SimBattleLineDefinition battleLine in battleLines)
        {
			if (locatorPositions.Contains(battleLine.locatorPosition))
			{
				continue;
			}
          
			locatorPositions.Add(battleLine.locatorPosition);
            var characterViewModel = new CharacterViewModel(battleLine.Character, battleLine.level, battleLine.Talismans);

            panel.AddAICharacterToSlot(characterViewModel);

            if (teamSelectionScreen != null)
            {
                if (battleLine.isBoss && showBossMarker)
                {
                    teamSelectionScreen.SetBossMarker(panel, slotIndex);
                }
                else if (slotIndex == 0) // the first slot clears the marker of the battle shown before; later ones keep a boss's
                {
                    teamSelectionScreen.ResetBossMarker();
                }
            }

            ++slotIndex;
        }

        panel.HideFreePanels();
    }
}
