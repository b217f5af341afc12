/*
 * Names the sacrifice tier reached by the current sacrifice value, listening to SacrificeScreen's
 * value-update event. When LocManager is missing, the label is neither cleared nor subscribed, so
 * it never updates.
 */
using Lornetro;
using blackcomb.common.services.inventory;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SetSacrificeTierLabel : MonoBehaviour
{
    private UILabel label;
    private SacrificeWheel sacrificeWheel;

    void OnEnable()
    {
        if (LocManager.Exists)
        {
            label = GetComponent<UILabel>();
            label.text = string.Empty;
            SacrificeScreen.OnSacrificeValueUpdate += OnDataChanged;
        }
    }

    void OnDisable()
    {
        SacrificeScreen.OnSacrificeValueUpdate -= OnDataChanged;
    }

    private void OnDataChanged(int value)
    {
        // The first entry of the tier list for the current data version is taken as the lowest
        // tier.
        SimSacrificeTierDefinition lowestTier = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.SacrificeTiers, Singleton<SacrificeManager>.Instance.SacrificeData.sacrificeDataVersion)[0] as SimSacrificeTierDefinition;

        // Below that threshold, the label is blanked instead of naming a tier.
        if (value < lowestTier.sacrificeValue)
        {
            label.text = string.Empty;
            return;
        }

        SimSacrificeTierDefinition sacrificeTier = BlackcombInventoryLootHelpers.GetSacrificeTier(GameLoader.DataManager,value, Singleton<SacrificeManager>.Instance.SacrificeData.sacrificeDataVersion);
        // The tier's localized name is substituted into a localized template under one placeholder
        // key.
        label.text = LocManager.Instance.GetSubstitutedLocString(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("ror"), new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rmw") }, new object[] { LocManager.Instance.GetLocString(sacrificeTier.locName) });
    }
}
