/*
 * Whenever the component is enabled, it checks whether the selected feature is unlocked and
 * activates or deactivates the listed objects to match. The check uses the player's level for
 * sacrifice and PvP. For dungeons and BNW it uses whether a configured quest is cleared. On
 * disable, every listed object is reactivated, so the gating only applies while this component is
 * enabled.
 */
using UnityEngine;
using Lornetro;

public partial class EnableIfFeatureUnlocked : MonoBehaviour {
    [SerializeField] private GameObject[] objects;
    [SerializeField] private bool enable = true;

    private void OnEnable() {
        // With no player client or player loaded yet, the objects are treated as locked and
        // hidden.
        if (BlackcombOnlineManager.Instance.Client.PlayerClient == null || BlackcombOnlineManager.Instance.Client.PlayerClient.Player == null) {
            SetObjectState(false);
            return;
        }
        long level = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level;
        // A feature value outside these four cases leaves the objects in their current state.
        switch (feature) {
            case Feature.SACRIFICE:
                SetObjectState(level >= SacrificeVars.unlockReqRank);
                break;
            case Feature.PVP:
                SetObjectState(level >= APVPVars.MinimumLevelForPVP);
                break;
            case Feature.DUNGEONS:
                // A quest definition that cannot be found counts as locked.
                SimQuestDefinition dungeonsQuest = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, GlobalVars.TimeRiftDungeonsQuestIdUnlock);
                if (dungeonsQuest == null) SetObjectState(false);
                else SetObjectState(dungeonsQuest.IsCleared(BlackcombOnlineManager.Instance.Client.QuestClient));
                break;
            case Feature.BNW:
                SimQuestDefinition BNW_RequiredQuestId = (SimQuestDefinition)GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Quest, Lornetro.GlobalVars.BNW_RequiredQuestId);
                if(BNW_RequiredQuestId==null) SetObjectState(false);
                else SetObjectState(BNW_RequiredQuestId.IsCleared(BlackcombOnlineManager.Instance.Client.QuestClient));
                break;
        }
    }

    private void SetObjectState(bool active)
    {
        for (int i = 0; i < objects.Length; i++)
        {
            // When enable is false, the objects stay hidden whether or not the feature is
            // unlocked.
            objects[i].SetActive(active && enable);
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < objects.Length; i++)
        {
            // Restores all objects to active regardless of the enable flag or the unlock result.
            objects[i].SetActive(true);
        }
    }
}
