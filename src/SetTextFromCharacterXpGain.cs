/*
 * On enable, divides the match loot XP evenly among the party's filled slots and writes each
 * slot's share into the label through formatStr. The party is the APVP offense team when APVP is
 * enabled, otherwise the player's own party. Nothing happens without a game account manager or a
 * player.
 */
using Lornetro;
using blackcomb.common.services.players;
using online.common.services.itemtx;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SetTextFromCharacterXpGain : MonoBehaviour
{
	public string formatStr = online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("uni");
    
    private void OnEnable()
    {
        if(!GameAccountManager.Exists || BlackcombOnlineManager.Instance.Client.PlayerClient.Player == null)
        {
            return;
        }
        BlackcombPartyDTO party = Singleton<APVPMatchManager>.Instance.IsAPVPEnabled ? Singleton<APVPMatchManager>.Instance.OffenseTeam : BlackcombOnlineManager.Instance.Client.PlayerClient.Player.partyDTO;

        int numFilled = 0;
        // A slot counts as filled only when its sequence value is set and lies below the expanded
        // sequence limit fetched here.
        int slotSequenceLimit = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetExpandedSequenceLimit(1);
        if(party.eddie1SlotSequence.HasValue)
        {
            if(party.eddie1SlotSequence.Value < slotSequenceLimit) { numFilled++; }
        }

        if (party.eddie2SlotSequence.HasValue)
        {
            if (party.eddie2SlotSequence.Value < slotSequenceLimit) { numFilled++; }
        }

        if (party.eddie3SlotSequence.HasValue)
        {
            if (party.eddie3SlotSequence.Value < slotSequenceLimit) { numFilled++; }
        }

        if (party.ally1SlotSequence.HasValue)
        {
            if (party.ally1SlotSequence.Value < slotSequenceLimit) { numFilled++; }
        }

        if (party.ally2SlotSequence.HasValue)
        {
            if (party.ally2SlotSequence.Value < slotSequenceLimit) { numFilled++; }
        }

        if (party.ally3SlotSequence.HasValue)
        {
            if (party.ally3SlotSequence.Value < slotSequenceLimit) { numFilled++; }
        }

        // The share is an integer: 250 XP over 3 filled slots gives 83. A share of zero or less
        // clears the label instead of formatting it.
        int xpGain = (int)(BlackcombOnlineManager.Instance.Client.MatchClient.LootTableOutput.XP.Quantity / numFilled);
        GetComponent<UILabel>().text = xpGain > 0?string.Format(formatStr, xpGain) : string.Empty;
    }
}
