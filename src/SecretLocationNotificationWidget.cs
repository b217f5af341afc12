/*
 * Drives the secret-location button, which has two modes. The god-ray effect and "unlocked" label
 * are shown when at least one skull-unlocked quest is active and none of the unlocked quests has
 * been played. Otherwise a count label shows how many unlocked quests are active, but only after
 * mandatory tutorials are done. UpdateLabel runs on every enable, on the service's
 * OnSecretLocationUpdate event attached in Awake, and from any caller because it is public.
 */
using blackcomb.client.services;
using blackcomb.common.services.quest;
using online.common.services.photon;
using Lornetro;
using UnityEngine;

public class SecretLocationNotificationWidget : MonoBehaviour
{
    [SerializeField]
    private GameObject godRayVFX;

    [SerializeField]
    private UILabel unlockedLabel;

    [SerializeField]
    private UILabel countLabel;

    private void Awake()
    {
        if (Singleton<NotificationService>.Exists)
        {
            Singleton<NotificationService>.Instance.OnSecretLocationUpdate += this.UpdateLabel;
        }
    }

    private void OnEnable()
    {
        this.UpdateLabel();
    }

    public void UpdateLabel()
    {
        BlackcombTutorialManager tutorialManager = null;
        if (ServiceLocator.IsRegistered<BlackcombTutorialManager>())
        {
            tutorialManager = ServiceLocator.Get<BlackcombTutorialManager>();
        }

        BlackcombQuestClient handler = BlackcombOnlineManager.Instance.Client.QuestClient;

        // Loads the location definition whose id comes from GlobalVars.GetSecretLocationId; each
        // of its events is treated as a quest.
        SimLocationDefinition locationDef = (SimLocationDefinition)GameLoader.DataManager.GetTunableObjectOfType(
            Lornetro.SimDataTypes.Location, Lornetro.GlobalVars.GetSecretLocationId(), Lornetro.SimConditional.Operator.Equal);

        int availableQuestCount = 0;
        bool showUnlockedLabel = true;

        int skullCount = BlackcombOnlineManager.Instance.Client.QuestClient.SkullCount();
        // Only skull-unlocked quests count: active ones raise the total, and any played one turns
        // off the unlocked mode.
        for (int i = 0; i < locationDef.Events.Count; ++i)
        {
            SimQuestDefinition quest = locationDef.Events[i] as SimQuestDefinition;
            if (quest.IsSkullUnlocked(handler, skullCount, null))
            {
                if (handler.IsQuestActive(quest))
                {
                    ++availableQuestCount;
                }

                if (quest.HasBeenPlayed(handler))
                {
                    showUnlockedLabel = false;
                }
            }
        }

        // For example, two active unlocked quests with none played selects the unlocked mode; if
        // one of them has been played, the count label shows "2" instead.
        bool shouldShowUnlocked = showUnlockedLabel && availableQuestCount > 0;

        if (this.godRayVFX != null)
        {
            this.godRayVFX.gameObject.SetActive(shouldShowUnlocked);
        }

        if (this.countLabel != null)
        {
            // This sets a default for the count label, which the else branch below overrides with
            // the tutorial and count check.
            this.countLabel.gameObject.SetActive(!shouldShowUnlocked);
        }

        if (this.unlockedLabel != null)
        {
            this.unlockedLabel.gameObject.SetActive(shouldShowUnlocked);
        }

        if (shouldShowUnlocked == true)
        {
            if (this.unlockedLabel != null)
            {
                this.unlockedLabel.text = TalviNia.LocManager.Instance.GetLocString(
                    AuthenticatePhotonClientResponse.StopAllConnections("⛤⛿⛽⛾⛲⛺⛴⛵⛮⛴⛩⛲⛮⛢⛹⛰⛣⛴⛵", 9905)); 
            }
        }
        else
        {
            // When the unlocked mode is off, the count shows only when the tutorial manager is
            // absent, disabled or finished, and at least one unlocked quest is active.
            bool shouldShow = (tutorialManager == null || !tutorialManager.IsEnabled || tutorialManager.AreMandatoryTutorialsCompleted()) && availableQuestCount > 0;

            if (this.countLabel != null)
            {
                this.countLabel.gameObject.SetActive(shouldShow);
                this.countLabel.text = shouldShow ? availableQuestCount.ToString() : string.Empty;
            }
        }
    }
}
