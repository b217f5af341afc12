/*
 * Tutorial node that checks how many eddies (slots of type PlayerChallenger) and allies are in the
 * party. With checkTemporarySlots it inspects the open team-selection screen, PVE or PVP defense,
 * counting visible filled slots, and keeps running until that screen exists. Otherwise it counts
 * filled slot sequences in the saved party data. Either path fails as soon as a count is below its
 * required number, and completes otherwise.
 */
using UnityEngine;
using BehaviourTreeInternal;
using BTree;
using Lornetro;

    public class TutorialCheckPartyNode : BehaviourTreeNode
    {
        public bool checkEddies = true;
        public int eddieCountInParty = 0;
        public bool checkAllies = true;
        public int allyCountInParty = 0;

        public bool checkTemporarySlots = false;
        public bool isPVPDefense = false;

        public override STATUS Tick(BehaviourTree behaviourTree)
        {
            if (checkTemporarySlots)
            {
                if (isPVPDefense)
                {
                    return CheckPVPDefenseScreen();
                }
                else
                {
                    return CheckPVEScreen();
                }
            }
            else
            {
                // On the saved-party path checkEddies and checkAllies are not read; a negative
                // required count skips that check instead.
                var localGame = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.partyDTO;

                if (eddieCountInParty >= 0)
                {
                    int playerChallengerCounter = 0;
                    // The party data holds three eddie slots and two ally slots, so requiring more
                    // than 3 eddies or 2 allies always fails. Example: eddie1 and eddie3 filled
                    // gives 2, which fails a requirement of 3.
                    if (localGame.eddie1SlotSequence != null) playerChallengerCounter++;
                    if (localGame.eddie2SlotSequence != null) playerChallengerCounter++;
                    if (localGame.eddie3SlotSequence != null) playerChallengerCounter++;

                    if (playerChallengerCounter < eddieCountInParty)
                    {
                        return STATUS.STATE_FAILED;
                    }
                }

                if (allyCountInParty >= 0)
                {
                    int allyCounter = 0;
                    if (localGame.ally1SlotSequence != null) allyCounter++;
                    if (localGame.ally2SlotSequence != null) allyCounter++;

                    if (allyCounter < allyCountInParty)
                    {
                        return STATUS.STATE_FAILED;
                    }
                }
            }

            return STATUS.STATE_COMPLETE;
        }

        private STATUS CheckPVEScreen()
        {
            // GetComponentInChildren without the include-inactive flag skips inactive objects, so
            // a hidden screen counts as absent and keeps the node running.
            TeamSelectionScreen screen = ScreenManager.Instance.GetComponentInChildren<TeamSelectionScreen>();
            if (screen == null)
                return STATUS.STATE_RUNNING;

            if (checkEddies)
            {
                int playerChallengerCounter = 0;
                foreach (TeamSlot slot in screen.PlayerTeamPanel.TeamSlots)
                {
                    // A slot counts only if it has the challenger type, shows a character and is
                    // active in the hierarchy; empty or hidden slots are ignored.
                    if (slot.SlotType == SimAgentTypes.PlayerChallenger && slot.IsDisplayingChar && slot.gameObject.activeInHierarchy)
                        playerChallengerCounter++;
                }

                // Example: two visible challenger slots against eddieCountInParty 3 fail. With the
                // default 0, or a negative count, this check always passes.
                if (playerChallengerCounter < eddieCountInParty)
                {
                    return STATUS.STATE_FAILED;
                }
            }

            if (checkAllies)
            {
                int allyCounter = 0;
                foreach (TeamSlot slot in screen.PlayerTeamPanel.TeamSlots)
                {
                    if (slot.SlotType == SimAgentTypes.Ally && slot.IsDisplayingChar && slot.gameObject.activeInHierarchy)
                        allyCounter++;
                }

                // Ally slots are counted in a separate pass over the same slots, using the Ally
                // type.
                if (allyCounter < allyCountInParty)
                {
                    return STATUS.STATE_FAILED;
                }
            }

            return STATUS.STATE_COMPLETE;
        }

        private STATUS CheckPVPDefenseScreen()
        {
            // Same rules as CheckPVEScreen, applied to the PVP defense screen, whose PvpTeamSlot
            // slots come from PlayerTeamView.
            PvpDefenseTeamSelectionScreen screen = ScreenManager.Instance.GetComponentInChildren<PvpDefenseTeamSelectionScreen>();
            if (screen == null)
                return STATUS.STATE_RUNNING;

            if (checkEddies)
            {
                int playerChallengerCounter = 0;
                foreach (PvpTeamSlot slot in screen.PlayerTeamView.TeamSlots)
                {
                    if (slot.SlotType == SimAgentTypes.PlayerChallenger && slot.IsDisplayingChar && slot.gameObject.activeInHierarchy)
                        playerChallengerCounter++;
                }

                if (playerChallengerCounter < eddieCountInParty)
                {
                    return STATUS.STATE_FAILED;
                }
            }

            if (checkAllies)
            {
                int allyCounter = 0;
                foreach (PvpTeamSlot slot in screen.PlayerTeamView.TeamSlots)
                {
                    if (slot.SlotType == SimAgentTypes.Ally && slot.IsDisplayingChar && slot.gameObject.activeInHierarchy)
                        allyCounter++;
                }

                if (allyCounter < allyCountInParty)
                {
                    return STATUS.STATE_FAILED;
                }
            }

            return STATUS.STATE_COMPLETE;
        }
    }
