/*
 * Shows a count badge for new items with tag 9 on the character power-up button. OnEnable caches
 * the children and starts a coroutine that polls each frame until a CharacterStatsPanel is
 * available. Only then does it subscribe to the panel's character updates and the service's
 * new-item updates, and set initComplete. OnDisable stops that coroutine and detaches the handlers
 * only when initComplete shows they were attached. Both update paths end in SetupLabel, which
 * toggles only the sprite and leaves the label object's active state alone.
 */
using System.Collections;
using System.Collections.Generic;
using Lornetro;
using blackcomb.client.services;
using online.common.services.itemtx;
using UnityEngine;

public class PowerUpCharacterNotificationWidget : MonoBehaviour
{
    private CharacterStatsPanel statsPanel;
    private UILabel label;
    private UISprite sprite;
    /// <summary>
    /// Set only after both handlers are attached, so OnDisable never removes handlers that were not
    /// added.
    /// </summary>
    private bool initComplete;
    private const long itemDefTag = 9L;


    private void OnEnable()
    {
        this.label = base.GetComponentInChildren<UILabel>(true);
        this.sprite = base.GetComponentInChildren<UISprite>(true);
        base.StartCoroutine(this.WaitForData());
    }


    private void OnDisable()
    {
        base.StopAllCoroutines();
        if (initComplete)
        {
            if (statsPanel != null)
            {
                statsPanel.onCharacterUpdate -= this.UpdateLabel;
            }
            if (Singleton<NotificationService>.Exists)
            {
                Singleton<NotificationService>.Instance.onNewItemsUpdated -= this.UpdateLabel;
            }

            initComplete = false;
        }
    }


    private IEnumerator WaitForData()
    {
        // This yields once per frame between lookups, so the subscription can lag the widget being
        // enabled by several frames.
        while (this.statsPanel == null)
        {
            // wait until the statsPanel is registered
            this.statsPanel = BlackcombServiceLocator.Get<CharacterStatsPanel>();
            yield return null;
        }
        
        // Handlers are attached only while the component is still enabled when the panel turns up.
        if (base.enabled)
        {
            this.statsPanel.onCharacterUpdate += this.UpdateLabel;
            // This line reads Instance without an Exists check, so the service must exist by the
            // time the panel is found.
            Singleton<NotificationService>.Instance.onNewItemsUpdated += this.UpdateLabel;
            initComplete = true;
        }
    }


    private void UpdateLabel(long tagId, int count)
    {
        // The new-item event carries every tag, so any tag other than 9 is ignored here.
        if (tagId != itemDefTag)
        {
            return;
        }

        this.SetupLabel(count);
    }


    private void SetupLabel(int count)
    {
        this.sprite.gameObject.SetActive(count > 0);
        // A count of zero or less hides the sprite and clears the text; for example, 2 shows "2".
        this.label.text = (count > 0) ? count.ToString() : string.Empty;
    }


    private void UpdateLabel(PlayerCharacterViewModel pModel)
    {
        // The badge is cleared first, so a character that cannot power up always ends hidden.
        this.SetupLabel(0);

        if (!pModel.CanPowerUp)
        {
            return;
        }

        // The value is the number of new items with tag 9 reported by the service, even though the
        // variable is named shouldShow.
        int shouldShow = Singleton<NotificationService>.Instance.NumberOfNewItemsOfTag(itemDefTag);
        
        if (pModel.CanPowerUp)
        {
            this.SetupLabel(shouldShow);
        }
        else
        {
            List<long> newIds = Singleton<NotificationService>.Instance.NewItemInstanceIdsOfTag(itemDefTag);

            int newShardCount = this.GetNewShardCount(newIds);

            if (!pModel.IsMaxLevel && pModel.AbilitiesMaxed)
            {
                this.SetupLabel(newShardCount);
            }

            if (pModel.IsMaxLevel && !pModel.AbilitiesMaxed)
            {
                this.SetupLabel(newIds.Count - newShardCount);
            }
        }
    }

    
    /// <summary>
    /// Counts the given instance ids whose echo definition has abilityPowerUp false. Ids whose
    /// definition is not among the loaded echo definitions are skipped. Returns 0 for an empty
    /// list.
    /// </summary>
    private int GetNewShardCount(List<long> echoInstanceIds)
    {
        int newShardCount = 0;

        // The echo definitions are loaded once per call and keyed by definition id, which is why
        // the loop casts itemDef_id to int.
        Dictionary<int, SimTunableObject> typedList = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Echoes, SimConditional.Operator.Equal);

        for (int i = 0; i < echoInstanceIds.Count; ++i)
        {
            ItemInstanceDTO echo = InventoryTools.GetItemInstanceById(echoInstanceIds[i]);

            SimTunableObject so;

            if (!typedList.TryGetValue((int)echo.itemDef_id, out so))
            {
                continue;
            }

            SimEchoDefinition echoDefinition = so as SimEchoDefinition;

            if (!echoDefinition.abilityPowerUp)
            {
                ++newShardCount;
            }
        }

        return newShardCount;
    }
}
