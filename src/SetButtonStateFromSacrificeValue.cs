/*
 * Keeps the sacrifice button usable only while the screen's sacrifice value reaches the lowest
 * tier's threshold. It re-evaluates on enable and whenever SacrificeScreen raises its static
 * value-update event. The UIButton, its visual state and the Collider are switched together, so
 * the button both looks disabled and stops taking clicks.
 */
using Lornetro;

using UnityEngine;
using TalviNia;

/// <summary>
/// Add this script to the wheel spin button to disable the button unless the sacrifice value is greater than the lowest sacrifice value tier.
/// </summary>
[RequireComponent(typeof(UIButton))]
[RequireComponent(typeof(Collider))]
public class SetButtonStateFromSacrificeValue : MonoBehaviour
{
    private UIButton sacrificeBtn;
    private Collider btnCollider;

    void Awake()
    {
        sacrificeBtn = GetComponent<UIButton>();
        btnCollider = GetComponent<Collider>();

		if (sacrificeBtn == null) { GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rms")); return; }
		if (btnCollider == null) { GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rmt")); return; }
    }

    void OnEnable()
    {
        SacrificeScreen.OnSacrificeValueUpdate += UpdateStateOnDataChanged;
        
        SacrificeScreen screen = GetComponentInParent<SacrificeScreen>();
        // The first state comes from the parent SacrificeScreen's current value rather than
        // waiting for the next event.
        UpdateStateOnDataChanged(screen.SacrificeValue);
    }

    void OnDisable()
    {
        SacrificeScreen.OnSacrificeValueUpdate -= UpdateStateOnDataChanged;
    }

    private void UpdateStateOnDataChanged(int value)
    {
		if (sacrificeBtn == null) { GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rmu")); return; }
		if (btnCollider == null) { GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("rmv")); return; }

        SimSacrificeTierDefinition lowestTier = Singleton<SacrificeManager>.Instance.GetLowestTier();

        // The threshold is inclusive: with a lowest tier of 100, a value of 100 enables the button
        // and 99 disables it.
        sacrificeBtn.enabled = (value >= lowestTier.sacrificeValue);
        sacrificeBtn.SetState((value >= lowestTier.sacrificeValue) ? UIButtonColor.State.Normal : UIButtonColor.State.Disabled,true);
        btnCollider.enabled = (value >= lowestTier.sacrificeValue);
    }
}
