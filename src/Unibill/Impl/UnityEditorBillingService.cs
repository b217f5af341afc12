/*
 * Stands in for a store billing service when running in the editor, answering every request
 * locally and at once through the callback handed to initialise. initialise must run first, since
 * purchase and restoreTransactions report through that callback. Non-consumable purchases are
 * remembered in a list that restoreTransactions replays. The public flags let callers force errors
 * and check which calls were made.
 */
using System.Collections.Generic;
using System;
using TalviNia.Store;

namespace Unibill.Impl
{
	public class UnityEditorBillingService : IBillingService 
	{
		UnibillConfiguration config;
		private IBillingServiceCallback callback;

		public bool reportError;
		public bool reportCriticalError;
		public bool purchaseCalled;
		public bool restoreCalled;
		
		private List<string> purchasedItems = new List<string>();

		public UnityEditorBillingService (UnibillConfiguration config, ProductIdRemapper remapper)
		{
			this.remapper = remapper;
			this.config = config;
		}
		
		public void initialise(IBillingServiceCallback callback) {
			this.callback = callback;

			if (reportError)
			{
				callback.logError (UnibillError.AMAZONAPPSTORE_GETITEMDATAREQUEST_FAILED);
			}
		
			// Set localized price on purchasable items. The Android resource contains the 
			// localized prices, but since we can't access that config from the editor, fill them 
			// out with generic values:
			var purchasableItems = new HashSet<PurchasableItem>( config.AllPurchasableItems );
			foreach (var item in purchasableItems) {
				// Every configured item is marked available, because no store query confirms it.
				PurchasableItem.Writer.setAvailable( item, true );

				// generate a random price string
				Random rand = new Random();
				// Next's upper bound is exclusive, so prices range from "$0.99" to "$9.99".
				int randomResult = rand.Next(0, 10);
				PurchasableItem.Writer.setLocalizedPrice(item, "$" + randomResult + ".99");
			}
			
			// Setup reports success unless reportCriticalError is set.
			callback.onSetupComplete(!reportCriticalError);
		}
		
		private ProductIdRemapper remapper;

		public void purchase (PurchaseItem item, string developerPayload)
		{
			purchaseCalled = true;

			// Consumables are not recorded, so they never come back on restore.
			if (remapper.getPurchasableItemFromPlatformSpecificId(item.sku).PurchaseType ==
			    PurchaseType.NonConsumable) {
				purchasedItems.Add (item.sku);
			}

			callback.onPurchaseReceiptRetrieved (item.sku, "");

			Random rand = new Random();
		    byte[] transactionIdBytes = new byte[32];
		    rand.NextBytes(transactionIdBytes);

		    // BitConverter.ToString renders the 32 random bytes as hyphen-separated hex pairs; the
		    // same text is passed twice, once after a label.
		    callback.onPurchaseSucceeded (item.sku, "Editor purchase" + BitConverter.ToString (transactionIdBytes), BitConverter.ToString (transactionIdBytes));

		}

		public void restoreTransactions() {
			restoreCalled = true;
			
			// The list can hold a sku more than once, and each copy is replayed.
			foreach (var purchased in purchasedItems) {
				Random rand = new Random();
				byte[] transactionIdBytes = new byte[32];
				rand.NextBytes(transactionIdBytes);
				
				callback.onPurchaseSucceeded (purchased, "Editor restored purchase" + BitConverter.ToString (transactionIdBytes), BitConverter.ToString (transactionIdBytes));
			}
			
			callback.onTransactionsRestoredSuccess();
		}
		
		public bool hasReceipt(string forItem) {
			return true;
		}

		public string getReceipt (string forItem)
		{
			return "";
		}

		public void onProductListReceived (string productListString)
		{}

		public void finishTransaction(string transactionId)
		{}
	}
}
