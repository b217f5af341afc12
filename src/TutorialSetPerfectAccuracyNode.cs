/*
 * Sets hasTutorialAccuracy to the value of enabled. When neither team flag is set, only the agent
 * with agentId is changed. When either flag is set, every character of Team1 (player) and/or Team2
 * (enemy) is changed instead.
 */
using System.Collections.Generic;
using BTree;
using Lornetro;


public class TutorialSetPerfectAccuracyNode : BehaviourTreeNode
{
	public bool enabled = false;
	public int agentId = 0;

	public bool setForPlayerTeam = false;
	public bool setForEnemyTeam = false;
	
	public override STATUS Tick (BehaviourTree behaviourTree)
	{
		if (BlackcombTutorialManager.isVerbose)
		{

			Logger.DebugFormat("TutorialSetPerfectAccuracyNode: enabled? {0}, character? {1}", enabled, agentId);
		}

		BlackUnitySim blackUnitySim = BlackcombServiceLocator.Get<BlackUnitySim> ();
		BlackSimManager sim = blackUnitySim.SimManager;
		SimPlayerAgent agent = sim.GetAgentByID (agentId);

		// agentId matters only when both flags are false, although the agent lookup above runs in
		// every case.
		if (!setForPlayerTeam && !setForEnemyTeam)
		{
			agent.hasTutorialAccuracy = enabled;
		}
		else
		{
			if (setForPlayerTeam)
			{
				List<SimPlayerAgent> playerParty = sim.GetCharactersOfFaction(FactionType.Team1);

				for (int i = 0; i < playerParty.Count; i++)
				{
					playerParty[i].hasTutorialAccuracy = enabled;
				}
			}
			
			if (setForEnemyTeam)
			{
				List<SimPlayerAgent> enemyParty = sim.GetCharactersOfFaction(FactionType.Team2);
				
				for (int i = 0; i < enemyParty.Count; i++)
				{
					enemyParty[i].hasTutorialAccuracy = enabled;
				}
			}
		}		

		return STATUS.STATE_COMPLETE;
	}
}
