/*
 * Keeps one agent's targeting state in two forms. One is a single current ally and enemy target
 * stored as object ids, with -1 meaning none. The other is lists of selected agents, split by
 * faction relative to a given challenger. The getters turn a stored id back into an agent through
 * SimManager; when that agent is missing, hidden or dead, they fall back to a random living,
 * visible agent of the challenger passed in, drawn from simManager.Rng. Cloning carries over only
 * the two ids, not the selected lists.
 */
using System;
using ExitGames.Client.Photon;
using System.Collections.Generic;
using common.x.tinyjson;
using GARLETOR;

namespace Lornetro
{
    public class SimTargetManager
    {
        /// <summary>
        /// -1 is the no-target value tested by HasEnemyTarget and HasAllyTarget and restored by
        /// ResetTargets.
        /// </summary>
        public int currentAllyTargetId = -1;
        public int currentEnemyTargetId = -1;

        /// <summary>
        /// Holds agent references, not ids, and is filled by SetMultipeTargets or SetAllyTargets.
        /// </summary>
        [Exclude]
        public List<SimPlayerAgent> selectedAllyTargets = new List<SimPlayerAgent>();
        [Exclude]
        public List<SimPlayerAgent> selectedEnemyTargets = new List<SimPlayerAgent>();

        public SimTargetManager()
        {
            ResetTargets();
        }

        /// <summary>
        /// Copies only the two ids; the new instance's selected lists start empty from their field
        /// initializers.
        /// </summary>
        public SimTargetManager(SimState simState, SimTargetManager source)
        {
            currentAllyTargetId = source.currentAllyTargetId;
            currentEnemyTargetId = source.currentEnemyTargetId;
        }

        public SimTargetManager Clone(SimState simState)
        {
            return new SimTargetManager(simState, this);
        }

        /// <summary>
        /// Which stored id is compared depends on whether pa shares pc's faction: same faction
        /// checks the ally id, otherwise the enemy id.
        /// </summary>
        public bool IsSingleTargeting(SimPlayerChallenger pc, SimPlayerAgent pa)
        {
            bool isTargeting = false;
            if (pa.faction == pc.faction)
            {
                if (pa.GetObjectId() == currentAllyTargetId)
                    isTargeting = true;
            }
            else
            {
                if (pa.GetObjectId() == currentEnemyTargetId)
                    isTargeting = true;
            }
            return isTargeting;
        }

        /// <summary>
        /// Matches by reference in the list for pa's side; a null pa returns false rather than
        /// throwing.
        /// </summary>
        public bool IsTargeting(SimPlayerChallenger pc, SimPlayerAgent pa)
        {
            bool isTargeting = false;
            if (pa != null)
            {
                if (pc.faction == pa.faction)
                {
                    if (selectedAllyTargets.Find(x => x == pa) != null)
                        isTargeting = true;
                }
                else
                {
                    if (selectedEnemyTargets.Find(x => x == pa) != null)
                        isTargeting = true;
                }
            }

            return isTargeting;
        }

        public void SetSingleTarget(SimPlayerChallenger pc, SimPlayerAgent pa)
        {
            if (pa.faction == pc.faction)
                SetAllyTarget(pa);
            else
                SetEnemyTarget(pa);
            
        }

        /// <summary>
        /// Both lists are cleared first, so a null or empty list still drops the previous
        /// selection; each agent is then filed by comparing its faction with pc's.
        /// </summary>
        public void SetMultipeTargets(SimPlayerChallenger pc, List<SimPlayerAgent> paList)
        {
            selectedAllyTargets.Clear();
            selectedEnemyTargets.Clear();

            if (paList != null)
            {
                for (int i = 0; i < paList.Count; i++)
                {
                    if (paList[i].faction == pc.faction)
                        selectedAllyTargets.Add(paList[i]);
                    else
                        selectedEnemyTargets.Add(paList[i]);
                }
            }
        }

        public void SetEnemyTarget(SimPlayerAgent pa)
        {
            currentEnemyTargetId = pa.GetObjectId();
        }

        public void SetAllyTarget(SimPlayerAgent pa)
        {
            currentAllyTargetId = pa.GetObjectId();
        }

        /// <summary>
        /// Replaces the enemy list wholesale without checking factions, unlike SetMultipeTargets.
        /// </summary>
        public void SetEnemyTargets(List<SimPlayerAgent> paList)
        {
            selectedEnemyTargets.Clear();
            if(paList != null)
                selectedEnemyTargets.AddRange(paList);
        }

        public void SetAllyTargets(List<SimPlayerAgent> paList)
        {
            selectedAllyTargets.Clear();
            if (paList != null)
                selectedAllyTargets.AddRange(paList);
        }

        /// <summary>
        /// ToArray returns a snapshot, so callers can alter the array without touching the
        /// selection.
        /// </summary>
        public SimPlayerAgent[] GetSelectedEnemyTargets()
        {
            return selectedEnemyTargets.ToArray();
        }

        public SimPlayerAgent[] GetSelectedAllyTargets()
        {
            return selectedAllyTargets.ToArray();
        }

        /// <summary>
        /// Keeps currentTarget when it exists, is visible and is either alive or selectDead is
        /// true. Otherwise it picks from pc's alive, visible agents, or returns null when there are
        /// none. The pick is not written back to the id fields, so a later call may choose a
        /// different agent. Example: stored enemy dead, selectDead false and three living visible
        /// opponents, so Rng.Next(0, 3) supplies the index.
        /// </summary>
        private SimPlayerAgent GetSelectedAgent(SimManager simManager, SimPlayerChallenger pc, SimPlayerAgent currentTarget, bool selectDead = false)
        {
            if (currentTarget == null || ((currentTarget.isDead && !selectDead) || !currentTarget.isVisible))
            {
                List<SimPlayerAgent> aagents = new List<SimPlayerAgent>();
                for (int i = 0; i < pc.playerAgents.Count; i++)
                {
                    if (pc.playerAgents[i].isAlive && pc.playerAgents[i].isVisible)
                        aagents.Add(pc.playerAgents[i]);
                }

                if (aagents.Count > 0)
                {
                    int rnd = simManager.Rng.Next(0, aagents.Count);
                    currentTarget = aagents[rnd];
                }
                else
                {
                    currentTarget = null;
                }
            }
            return currentTarget;
        }

        /// <summary>
        /// Applies the same alive-and-visible filter as the fallback in GetSelectedAgent.
        /// </summary>
        private SimPlayerAgent[] GetAgents(SimPlayerChallenger pc)
        {
            List<SimPlayerAgent> aagents = new List<SimPlayerAgent>();
            for (int i = 0; i < pc.playerAgents.Count; i++)
            {
                if (pc.playerAgents[i].isAlive && pc.playerAgents[i].isVisible)
                    aagents.Add(pc.playerAgents[i]);
            }

            return aagents.ToArray();
        }

        public SimPlayerAgent GetSelectedAlly(SimManager simManager, SimPlayerChallenger self)
        {
            // The as cast yields null when the id resolves to a non-agent object, which sends
            // GetSelectedAgent into its random fallback.
            return GetSelectedAgent(simManager, self, simManager.GetObjectByID(currentAllyTargetId) as SimPlayerAgent, false);
        }

        public SimPlayerAgent GetSelectedEnemy(SimManager simManager, SimPlayerChallenger opponent, bool selectDead = false)
        {
            return GetSelectedAgent(simManager, opponent, simManager.GetObjectByID(currentEnemyTargetId) as SimPlayerAgent, selectDead);
        }

        /// <summary>
        /// GetAllies and GetEnemies share GetAgents; only the challenger the caller passes decides
        /// the side.
        /// </summary>
        public SimPlayerAgent[] GetAllies(SimPlayerChallenger self)
        {
            return GetAgents(self);
        }

        public SimPlayerAgent[] GetEnemies(SimPlayerChallenger opponent)
        {
            return GetAgents(opponent);
        }

        public void ResetTargets()
        {
            currentEnemyTargetId = -1;
            currentAllyTargetId = -1;
        }

        public bool HasEnemyTarget()
        {
            return currentEnemyTargetId != -1;
        }

        public bool HasAllyTarget()
        {
            return currentAllyTargetId != -1;
        }
    }
}
