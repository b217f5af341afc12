/*
 * Shows the current sacrifice value on a label and adds the reached tier's localized name once the
 * value meets the lowest tier's threshold. It updates from SacrificeScreen's value-update event,
 * which it subscribes to only when LocManager exists. The label is empty after enable.
 */
using Lornetro;
using blackcomb.common.services.inventory;
using TalviNia;
using TalviNia.Tags;
using UnityEngine;

[RequireComponent(typeof(UILabel))]
public class SetSacrificeValueLabel : MonoBehaviour
{
    private UILabel label;
    private SacrificeWheel sacrificeWheel;

    void OnEnable()
    {
        label = GetComponent<UILabel>();
        
        if (LocManager.Exists)
        {
            label.text = LocManager.Instance.GetSubstitutedLocString(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("ros"), new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("", 7195) }, new object[] { 0 });

            SacrificeScreen.OnSacrificeValueUpdate += OnDataChanged;
        }
        label.text = string.Empty;
    }

    void OnDisable()
    {
        SacrificeScreen.OnSacrificeValueUpdate -= OnDataChanged;
    }

    private void OnDataChanged(int value)
    {
        // The lowest tier is the first entry of the tier list for the sacrifice data version in
        // use.
        SimSacrificeTierDefinition lowestTier = GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.SacrificeTiers, Singleton<SacrificeManager>.Instance.SacrificeData.sacrificeDataVersion)[0] as SimSacrificeTierDefinition;

        // The tier is looked up before the threshold check, so it is fetched even when the value
        // is below every tier, though only the else branch uses it.
        SimSacrificeTierDefinition sacrificeTier = BlackcombInventoryLootHelpers.GetSacrificeTier(GameLoader.DataManager,value, Singleton<SacrificeManager>.Instance.SacrificeData.sacrificeDataVersion);

        // Below the threshold, only the raw value is substituted. At or above it, the tier name
        // and the value fill a two-placeholder template.
        if (value < lowestTier.sacrificeValue)
        {
            label.text = LocManager.Instance.GetSubstitutedLocString(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rox"), new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("roy") }, new object[] { value });
        }
        else
        {
            label.text = LocManager.Instance.GetSubstitutedLocString(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("roz"), new string[] { online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("ron"), online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rok") }, new object[] { LocManager.Instance.GetLocString(sacrificeTier.locName), value });
        }
    }
}
