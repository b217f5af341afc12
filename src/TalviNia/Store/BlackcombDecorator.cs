/*
 * Fills a store button's labels, badge, icon and child effect objects from a metadata dictionary.
 * The public Decorate does the work. When the GUI-config key is present, it reads a PurchaseItem
 * from the dictionary and turns on child effect objects named by the item's image or metadata. It
 * then sets the purchase-count labels and hands the item to ShowSecondaryDescription and
 * ShowPurchaseInventoryCount, which query the online client's item-transaction and inventory data.
 * The quantity text, the bundle badge and the badge's localized name are set from the dictionary
 * whether or not that key is present, and every tagged UI field is null-checked before use.
 */
namespace TalviNia.Store
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using TalviNia.Tags;
    using UnityEngine;

    using Lornetro;

    using online.common.services.itemtx;
    using online.common.services.photon;

    using JsonFx.Json;

    /// <summary>
    /// Decorates store buttons with purchase item information on-line
    /// </summary>
    public class BlackcombDecorator : UIDecorator
    {
        //
        // Login required fields
        //
        [RagTag("Current Purchases")]
        UILabel currentPurchases;

        [RagTag("Separator")]
        UILabel separator;

        [RagTag("Max Purchases")]
        UILabel maxPurchases;

        [RagTag("Current Quantity")]
        UILabel currentQuantity;

        [RagTag("Custom Badge Label")]
        UILabel customBadgeLabel;

        [RagTag("Custom Badge")]
        GameObject customBadge;

        [RagTag("Purchases_Label")]
        UILabel purchasesLabel;

        [RagTag("Icon_Sprite")]
        UIBasicSprite purchaseSprite;

        [RagTag("ItemDescription_Label")]
        UILabel descriptionLabel;
        
        /// <summary>
        /// Set by each Decorate call that finds the GUI-config key; the two helpers take the item
        /// as a parameter instead of reading this field.
        /// </summary>
        PurchaseItem purchaseItem;

        public override void Decorate(Dictionary<string, object> metaData)
        {
            // Used in the as-Boolean? comparisons below, so only a boxed true counts; a missing
            // key, a boxed false or a value of another type, such as the string "true", all read
            // as false.
            Boolean isTrue = true;

            if(metaData.ContainsKey(AuthenticatePhotonClientResponse.BLACKCOMB_GUI_CONFIG_NAME))
            {
                // The item is read under PURCHASE_ITEM_CMD rather than the key just tested, so the
                // dictionary must hold both; a value that is not a PurchaseItem yields null, and
                // the next line then throws.
                purchaseItem = metaData[AuthenticatePhotonClientResponse.PURCHASE_ITEM_CMD] as PurchaseItem;

                if(!String.IsNullOrEmpty(purchaseItem.cmsImageName))
                {
                    // Only the first comma-separated entry picks the effect object; a value "x,y"
                    // uses only "x".
                    string[] imgNames = purchaseItem.cmsImageName.Split(',');
                    SetVFX(imgNames[0]);
                }

                // The item's own metaData string is parsed as a JSON object, and the presence of
                // the effect-name key in it decides whether a named child effect is switched on.
                Dictionary<string, object> oMetaData = JsonReader.Deserialize<Dictionary<string, object>>(purchaseItem.metaData);
                if(oMetaData.ContainsKey(AuthenticatePhotonClientResponse.BLACKCOMB_GUI_VFX_NAME))
                {
                    string vfxName = metaData[AuthenticatePhotonClientResponse.BLACKCOMB_GUI_VFX_NAME].ToString();
                    SetVFXByMetadata(vfxName);
                }

                // Gates the current/max purchase labels, the separator and the inventory count
                // below; it is true only when the sim-data-type entry is a boxed true.
                bool isDurationSimHelp = metaData.ContainsKey(AuthenticatePhotonClientResponse.SIM_DATA_TYPE_NAME) && (metaData[AuthenticatePhotonClientResponse.SIM_DATA_TYPE_NAME] as Boolean?) == isTrue;

                //
                // show current buy count
                //
                if(currentPurchases != null)
                {
                    // Visibility follows the flag, but the text is still written whenever a
                    // restriction exists, so a hidden label already holds current data if it is
                    // shown later.
                    currentPurchases.gameObject.SetActive(isDurationSimHelp);

                    if(purchaseItem.purchaseRestriction != null)
                    {
                        // Without a restriction object the label keeps whatever text it had
                        // before.
                        currentPurchases.text = purchaseItem.purchaseRestriction.PurchasesThisPeriod.ToString();
                    }
                }

                //
                // show separator
                //
                if(separator != null)
                {
                    separator.gameObject.SetActive(isDurationSimHelp);
                }

                //
                // show max buys allowed
                //
                if(maxPurchases != null)
                {
                    maxPurchases.gameObject.SetActive(isDurationSimHelp);

                    if(purchaseItem.purchaseRestriction != null)
                    {
                        maxPurchases.text = purchaseItem.purchaseRestriction.MaxPurchasesPerPeriod.ToString();
                    }
                }

                bool shouldShowDescription = metaData.ContainsKey(AuthenticatePhotonClientResponse.USE_SECONDARY_DESCRIPTION) && (metaData[AuthenticatePhotonClientResponse.USE_SECONDARY_DESCRIPTION] as Boolean?) == isTrue;
                // The helper toggles the description label itself, so it is called on both
                // outcomes, not just when the flag is true.
                ShowSecondaryDescription(shouldShowDescription, purchaseItem);

                //
                // show current inventory count for item
                //
                bool isShown = isDurationSimHelp && purchasesLabel != null && purchaseSprite != null;
                // Both the label and the sprite are required because the helper toggles both and
                // fills the label.
                ShowPurchaseInventoryCount(isShown, purchaseItem);

                //
                // show currency instance
                //
                object purchaseIcon;
                // Runs only when the icon-path entry is a non-empty string and a sprite is bound;
                // the sprite's concrete type picks how the image is applied.
                if(metaData.TryGetValue(AuthenticatePhotonClientResponse.PURCHASE_ICON_PATH_KEY, out purchaseIcon) && purchaseSprite != null)
                {
                    string value = purchaseIcon as string;

                    if(!String.IsNullOrEmpty(value))
                    {
                        if(purchaseSprite is UITexture)
                        {
                            // The texture path is PURCHASE_ICON_PATH followed by the sim-data-type
                            // entry; Resources.Load returns null when no asset matches, which
                            // leaves the texture empty, and MarkAsChanged makes the widget redraw
                            // with the new texture.
                            Texture tex = Resources.Load<Texture>(AuthenticatePhotonClientResponse.PURCHASE_ICON_PATH + metaData[AuthenticatePhotonClientResponse.SIM_DATA_TYPE_NAME]);
                            (purchaseSprite as UITexture).mainTexture = tex;
                            (purchaseSprite as UITexture).MarkAsChanged();
                        }
                        else if(purchaseSprite is UISprite)
                        {
                            (purchaseSprite as UISprite).spriteName = metaData[AuthenticatePhotonClientResponse.IMAGE_NAME_KEY].ToString();
                        }
                    }
                }
            }
                
            //
            // Update StoreView Shop card quantity
            //
            if(currentQuantity != null && metaData.ContainsKey(AuthenticatePhotonClientResponse.PURCHASE_QUANTITY))
            {
                // The quantity label is visible only when the frame key is also present, but its
                // text is written either way.
                currentQuantity.gameObject.SetActive(metaData.ContainsKey(AuthenticatePhotonClientResponse.BLACKCOMB_GUI_FRAME_NAME));

                int parsedValue = 0;
                // The text is filled only when the item-name entry parses as an int, and cleared
                // otherwise; the number shown comes from the quantity entry through
                // Convert.ToInt32, which throws if that value is not numeric.
                if(int.TryParse(metaData[AuthenticatePhotonClientResponse.GUI_ITEM_NAME_KEY].ToString(), out parsedValue))
                {
                    currentQuantity.text = String.Format(AuthenticatePhotonClientResponse.CARD_x_QUANITY_TEMPLATE, Convert.ToInt32(metaData[AuthenticatePhotonClientResponse.PURCHASE_QUANTITY]));
                }
                else
                {
                    currentQuantity.text = String.Empty;
                }
            }

            //
            // Update StoreView Bundle/ Crate card quantity
            //
            if(customBadge != null)
            {
                // The badge shows only for a boxed true rectangle flag; it is hidden on a missing
                // key, false or any other type.
                customBadge.gameObject.SetActive(metaData.ContainsKey(AuthenticatePhotonClientResponse.BUNDLE_VIEW_BUTTON_IS_RECTANGLE) && (metaData[AuthenticatePhotonClientResponse.BUNDLE_VIEW_BUTTON_IS_RECTANGLE] as Boolean?) == isTrue);
            }

            object item_name_loc;
            if(customBadgeLabel != null && metaData.TryGetValue(AuthenticatePhotonClientResponse.ITEM_NAME_KEY, out item_name_loc))
            {
                // The item-name entry is a localization key; the localized text is upper-cased
                // with the current culture.
                customBadgeLabel.text = LocManager.Instance.GetLocString(item_name_loc.ToString()).ToUpper();
            }
        }

        /// <summary>
        /// Sets the description label's visibility, and only when it is shown looks up the first
        /// item-transaction parameter and the sim data type of its input item definition.
        /// Resource-type definitions leave the text unchanged; every other type gets the tunable
        /// object's localized description.
        /// </summary>
        private void ShowSecondaryDescription(bool isShown, PurchaseItem purchaseItem)
        {
            if(descriptionLabel != null)
            {
                descriptionLabel.gameObject.SetActive(isShown);
            }

            if(!isShown)
            {
                return;
            }

            ItemTxParamDTO dto = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemTxParamsFromItemTxId(purchaseItem.itemTx_id).FirstOrDefault();
            SimDataTypes simDataType = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(dto.in_ItemDef_id);
            if(simDataType != SimDataTypes.ResourceType)
            {
                SimTunableObject simTunableObj = GameLoader.DataManager.GetTunableObjectOfType(simDataType, (int)dto.in_ItemDef_id);
                if(descriptionLabel != null)
                {
                    descriptionLabel.text = LocManager.Instance.GetLocString(simTunableObj.locDescription);
                }
            }
        }

        /// <summary>
        /// Shows or hides the purchase label and icon together. When they are shown, it writes
        /// owned versus required counts for fragment definitions; for example, 3 owned of 10
        /// required substitutes currentQuantity=3 and quantityRequired=10. Other sim data types
        /// leave the label text as it was.
        /// </summary>
        private void ShowPurchaseInventoryCount(bool isShown, PurchaseItem purchaseItem)
        {
            if(purchasesLabel != null)
            {
                purchasesLabel.gameObject.SetActive(isShown);
            }

            if(purchaseSprite != null)
            {
                purchaseSprite.gameObject.SetActive(isShown);
            }

            if(!isShown)
            {
                return;
            }

            ItemTxParamDTO dto                = BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemTxParamsFromItemTxId(purchaseItem.itemTx_id).FirstOrDefault();
            // Only the first owned instance of the input item definition is read, and only the
            // fragment branch below uses it.
            var            availableInstances = InventoryTools.GetAllInstancesByItemDef(dto.in_ItemDef_id).FirstOrDefault();
            SimDataTypes   simDataType        = BlackcombOnlineManager.Instance.Client.InventoryClient.GetSimDataType(dto.in_ItemDef_id);

            if(simDataType == SimDataTypes.Fragments)
            {
                SimFragmentDefinition tunable = (SimFragmentDefinition)GameLoader.DataManager.GetTunableObjectOfType(simDataType, (int)dto.in_ItemDef_id);
                int instanceQuantity          = availableInstances.quantity;

                if(purchasesLabel != null)
                {
                    //
                    // Display user's total fragments vs the required amount.
                    //
                    purchasesLabel.text = LocManager.Instance.GetSubstitutedLocString(
                                                                                      "HUD_INSUFFICIENT_FRAGMENTS_SUMMARY",
                                                                                      new[] { "currentQuantity", "quantityRequired" },
                                                                                      new object[] { instanceQuantity, tunable.quantityRequired });
                }
            }
        }

        #region Private Methods

        private void Decorate(PurchaseItem purchaseItem, Dictionary<string, object> metaData)
        {
            Boolean isTrue = true;
            if(currentQuantity != null)
            {
                currentQuantity.gameObject.SetActive(purchaseItem.quantity > 1);

                //
                // 1x purchases not clutter the UI.
                //
                currentQuantity.text = string.Format(AuthenticatePhotonClientResponse.CARD_x_QUANITY_TEMPLATE,
                                                     purchaseItem.quantity
                                                    );
            }

            if(customBadge != null)
            {
                customBadge.gameObject.SetActive(metaData.ContainsKey(AuthenticatePhotonClientResponse.BUNDLE_VIEW_BUTTON_IS_RECTANGLE) && (metaData[AuthenticatePhotonClientResponse.BUNDLE_VIEW_BUTTON_IS_RECTANGLE] as Boolean?) == isTrue);
            }

            object item_name_loc;
            if(customBadgeLabel != null && metaData.TryGetValue(AuthenticatePhotonClientResponse.ITEM_NAME_KEY, out item_name_loc))
            {
                customBadgeLabel.text = LocManager.Instance.GetLocString(item_name_loc.ToString()).ToUpper();
            }
        }
        
        /// <summary>
        /// Derives a child object name by removing PNG_EXTENSION and then the last four characters,
        /// and activates the first matching descendant. A name shorter than four characters after
        /// removal makes Substring throw. Nothing is deactivated here, so effects turned on by
        /// earlier calls stay on.
        /// </summary>
        private void SetVFX(string imageName)
        {
            // setting up the visual for active bundles in the buyview
            string t_ItemName = imageName.Replace(AuthenticatePhotonClientResponse.PNG_EXTENSION, AuthenticatePhotonClientResponse.EMPTY_STRING);
            t_ItemName = t_ItemName.Substring(0, t_ItemName.Length - 4);

            Transform t_ItemTransform = gameObject.transform.FindChildRecursively(t_ItemName);

            if(t_ItemTransform != null)
            {
                t_ItemTransform.gameObject.SetActive(true);
            }
        }
        
        /// <summary>
        /// Activates the descendant with exactly this name, if one exists; unlike SetVFX the name
        /// is used unchanged, and no other child is deactivated.
        /// </summary>
        private void SetVFXByMetadata(string vfxName)
        {
            Transform t_ItemTransform = gameObject.transform.FindChildRecursively(vfxName);

            if(t_ItemTransform != null)
            {
                t_ItemTransform.gameObject.SetActive(true);
            }
        }
        #endregion
    }
}
