/*
 * Keeps the currency overlay's labels in step with the player's inventory. The static calls find
 * the overlay through Find, then run InvalidatePreviousValues and UpdateValues. The last* fields
 * cache what each label shows, and resetting them to long.MinValue makes the next UpdateValues
 * rewrite every label. The static apvpMode chooses which inventory amounts are read, and it
 * outlives any one overlay. A CurrencyOverlayOverride on the same object replaces the gold or
 * premium amount when its value is 0 or more.
 */
using System;
using online.common.services.itemtx;
using UnityEngine;

// Class: CurrencyOverlayScreen
//
// The bar over the screens with the player's gold, gems and stamina (the PvP
// ones in PvP mode). It refreshes when asked (UpdateSocialDisplay and the
// like) and only rewrites a label when its amount changed.
//
public class CurrencyOverlayScreen : UIScreen
{
    [SerializeField]
    private UILabel goldLabel;
    [SerializeField]
    private UILabel premiumLabel;
    [SerializeField]
    private UILabel staminaLabel;

    /// <summary>
    /// Static, so a mode set while no overlay is found still applies when an overlay is later
    /// pushed.
    /// </summary>
    private static bool apvpMode;

    /// <summary>
    /// Starting at long.MinValue makes the first UpdateValues see every amount as changed and write
    /// its label.
    /// </summary>
    private long lastGold = long.MinValue;
    private long lastPremium = long.MinValue;
    private long lastStamina = long.MinValue;
    private long lastStaminaMax = long.MinValue;

    // Shows the PvP currencies (or the campaign's) from now on.
    public static void SetCurrencyMode(bool isAPVP)
    {
        apvpMode = isAPVP;
        CurrencyOverlayScreen overlay = Find();
        if (overlay != null)
        {
            overlay.InvalidatePreviousValues();
            overlay.UpdateValues();
        }
    }

    // Refreshes the overlay shown (if any) from the player's inventory.
    public static void UpdateSocialDisplay(bool inventory = false, bool currencies = true, bool forceDisplayDialog = false, bool refreshSocialData = true)
    {
        CurrencyOverlayScreen overlay = Find();
        if (overlay == null)
        {
            return;
        }
        // Only a call with all three of these flags false keeps the cache, so it rewrites just the
        // labels whose amounts changed.
        if (currencies || inventory || forceDisplayDialog)
        {
            overlay.InvalidatePreviousValues();
        }
        overlay.UpdateValues();
    }

    // 1234 -> "1,234"; from a million on, "1.2M".
    public static string FormatCurrencyString(long amount)
    {
        // Math.Abs applies the millions form to negative amounts too. For example, 1,500,000 gives
        // "1.5M" and -2,000,000 gives "-2M", while 999,999 stays "999,999".
        if (Math.Abs(amount) >= 1000000)
        {
            return (amount / 1000000f).ToString("0.#") + "M";
        }
        return amount.ToString("N0");
    }

    private static CurrencyOverlayScreen Find()
    {
        // Without a ScreenManager there is no overlay to refresh, so the static calls do nothing.
        if (!Singleton<ScreenManager>.Exists)
        {
            return null;
        }
        CurrencyOverlayScreen overlay = ScreenManager.Instance.GetScreenOverlay<CurrencyOverlayScreen>();
        // Prefers the overlay the manager holds, and otherwise searches the manager's children,
        // inactive ones included.
        return overlay != null ? overlay : ScreenManager.Instance.GetComponentInChildren<CurrencyOverlayScreen>(true);
    }

    public override void OnPush()
    {
        base.OnPush();
        // Each push rewrites every label, whatever the cache held from an earlier push.
        InvalidatePreviousValues();
        UpdateValues();
    }

    public void InvalidatePreviousValues()
    {
        lastGold = long.MinValue;
        lastPremium = long.MinValue;
        lastStamina = long.MinValue;
        lastStaminaMax = long.MinValue;
    }

    public void UpdateValues()
    {
        CurrencyOverlayOverride overrides = GetComponent<CurrencyOverlayOverride>();

        // The default override of -1 falls through to the inventory amount for the current mode.
        long gold = overrides != null && overrides.SoftCurrencyOverride >= 0 ? overrides.SoftCurrencyOverride : InventoryTools.GetGoldQuantity(apvpMode);
        if (gold != lastGold && goldLabel != null)
        {
            // Negative amounts show as 0, but the cache keeps the raw value for the next
            // comparison.
            goldLabel.text = FormatCurrencyString(Math.Max(0, gold));
        }
        // The cache is updated even when the label is null.
        lastGold = gold;

        long premium = overrides != null && overrides.HardCurrencyOverride >= 0 ? overrides.HardCurrencyOverride : GetPremiumQuantity();
        if (premium != lastPremium && premiumLabel != null)
        {
            premiumLabel.text = FormatCurrencyString(Math.Max(0, premium));
        }
        lastPremium = premium;

        UpdateStaminaDisplay();
    }

    public void UpdateStaminaDisplay()
    {
        // Stamina ignores CurrencyOverlayOverride and is shown as plain "current/max", for example
        // "12/30", without FormatCurrencyString.
        long stamina = InventoryTools.GetStaminaQuantityWithGenerators(apvpMode);
        long staminaMax = InventoryTools.GetStaminaMaxQuantityWithGenerators(apvpMode);
        if ((stamina != lastStamina || staminaMax != lastStaminaMax) && staminaLabel != null)
        {
            staminaLabel.text = string.Format("{0}/{1}", stamina, staminaMax);
        }
        lastStamina = stamina;
        lastStaminaMax = staminaMax;
    }

    private static long GetPremiumQuantity()
    {
        // Premium comes from the first premium item instance the item client holds, or 0 when
        // there is none. It does not depend on apvpMode.
        ItemInstanceDTO item = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetFirstItemInstanceFromItemDefId(ItemDefId.LootCurrency_Premium);
        return item != null ? item.quantity : 0;
    }

    // Refreshes this overlay's amounts; forceRefresh rewrites every label.
    public void UpdateSocialContainer(bool forceRefresh)
    {
        // When false, only the labels whose amounts changed are rewritten.
        if (forceRefresh)
        {
            InvalidatePreviousValues();
        }
        UpdateValues();
    }
}
