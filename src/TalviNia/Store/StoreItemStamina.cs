/*
 * A store tile for a stamina item. Setup parses the item's JSON metadata, adds the item itself to
 * that dictionary and passes it to every configured decorator, which fill in the tile. The buy,
 * background and more-info buttons all end in a purchase through VirtualCurrencyPurchaseFlow,
 * using the stamina provider. Setup must run before any button is clicked, because the buttons
 * read purchaseItem and metaData.
 */
using UnityEngine;
using System;
using JsonFx.Json;
using System.Collections.Generic;
using TalviNia.Tags;

namespace TalviNia.Store
{
    /// <summary>
    /// Unity adds a StandardDecorator to the object whenever this component is attached, and
    /// prevents it from being removed.
    /// </summary>
    [RequireComponent(typeof(StandardDecorator))]
    public class StoreItemStamina : UIStoreItem
    {
        private PurchaseItem purchaseItem;
        private Dictionary<string, object> metaData;

        public List<UIDecorator> decorators;

        public override void Setup(PurchaseItem purchaseItem)
        {
            this.purchaseItem = purchaseItem;
            try {
                //  JsonFx returns an anonymous strong type, which will result in a wild-goose chase to
                // determine why after deserialization it contains additional keys we were  not expecting
                // have to use Dictionary type to achieve expected results
                this.metaData = JsonReader.Deserialize<Dictionary<string, object>>(purchaseItem.metaData);
            }
            catch (System.Exception ex)
            {
                GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_010200 + purchaseItem.name);
                GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_010286 + purchaseItem.metaData);
                GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_015368 + ex.ToString());
                // After logging the item name, the raw metadata and the exception, the error is
                // thrown again, so Setup stops and no decorator is activated.
                throw ex;
            }
            // Dictionary.Add throws if the metadata JSON already contains this key. Adding the
            // item here lets decorators read it from the same dictionary.
            this.metaData.Add(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_013074, purchaseItem);
            ActivateDecorators(decorators, metaData);
        }

        private void ActivateDecorators(List<UIDecorator> decorators, Dictionary<string, object> metaData)
        {
            foreach (var decorator in decorators)
            {
                // Each decorator is enabled before it decorates, and a null decorators list throws
                // here.
                decorator.enabled = true;
                decorator.Decorate(metaData);
            }
        }

        #region RagTagButtons
        /// <summary>
        /// A new StaminaVCPurchaseProvider is created on each click, so every purchase has its own
        /// stored item and callback. The flow's second argument is passed as null.
        /// </summary>
        [RagTagButton("Buy Button")]
        public void OnBuyButtonClick()
        {
            // Blackcomb: Set Us Up The Bomb (set Blackcomb Stamina provider)
            VirtualCurrencyPurchaseFlow.Instance.ConfirmPurchaseVCItem(purchaseItem, null, new Lornetro.Store.StaminaVCPurchaseProvider());
            // !Blackcomb
        }

        [RagTagButton("Background Button")]
        public void OnBackgroundButtonClick()
        {
            // Both keys must exist before the opt-in value is read. Otherwise the click goes
            // straight to buying.
            if (metaData.ContainsKey(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_011637) && metaData.ContainsKey(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_014904))
            {
                // The as bool? cast yields null for any value that is not a boolean, so only a
                // true boolean opens more info.
                bool optInItch = (metaData[online.common.services.photon.AuthenticatePhotonClientResponse.MSG_012723] as bool?) == true;
                if (optInItch)
                {
                    OnMoreInfoClick();
                    return;
                }
            }
            OnBuyButtonClick();
        }

        [RagTagButton("More Info Button")]
        public void OnMoreInfoClick()
        {
            // An error is logged, and then the same purchase as the buy button starts, so more
            // info currently leads to buying.
            GARLETORDebug.LogError(online.common.services.photon.AuthenticatePhotonClientResponse.MSG_014407);
            OnBuyButtonClick();
        }

        #endregion
    }
}
