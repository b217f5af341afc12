/*
 * Fills a store item's UI labels, badges, icons and image from a string-keyed metadata dictionary,
 * optionally enriched by a PurchaseItem found under the "PurchaseItem" key. The public Decorate
 * first runs the PurchaseItem pass (quantity, price, old price, discount and bonus badges, product
 * image), then applies generic keys such as title, description, corner banner and quantity text.
 * Generic keys run second, so they can overwrite what the PurchaseItem pass set on the same
 * widgets. Prices for virtual-currency packages come from the IAPManager's item transaction
 * parameters, where a cost is stored as a negative change quantity. Every instance shares one
 * lazily created material for product images.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using static JalleMex.ResourceLoader;
using Lornetro;
using online.common.services.itemtx;
using TalviNia.Tags;
using System.Linq;

namespace TalviNia.Store {
	public sealed class StandardDecorator : UIDecorator {
		[RagTag("Title"), HideInInspector] public UILabel title;
		[RagTag("Description"), HideInInspector] public UILabel description;

		[RagTag("Current Quantity"), HideInInspector] public UILabel currentQuantity;
		[RagTag("Old Quantity"), HideInInspector] public UILabel oldQuantity;
		[RagTag("Current Price"), HideInInspector] public UILabel currentPrice;
		[RagTag("Old Price"), HideInInspector] public UILabel oldPrice;

		[RagTag("Corner Banner"), HideInInspector] public UIBasicSprite cornerBanner;
		[RagTag("Corner Banner Label"), HideInInspector] public UILabel cornerBannerLabel;

		[RagTag("Price Badge"), HideInInspector] public GameObject priceBadge;
		[RagTag("Top Price Badge Label"), HideInInspector] public UILabel topPriceBadgeLabel;
		[RagTag("Bottom Price Badge Label"), HideInInspector] public UILabel bottomPriceBadgeLabel;

		[RagTag("Quantity Badge"), HideInInspector] public GameObject quantityBadge;
		[RagTag("Top Quantity Badge Label"), HideInInspector] public UILabel topQuantityBadgeLabel;
		[RagTag("Bottom Quantity Badge Label"), HideInInspector] public UILabel bottomQuantityBadgeLabel;

		[RagTag("Item Image"), HideInInspector] public UITexture itemImage;
		[RagTag("Currency Type Icon"), HideInInspector] public UIBasicSprite currencyType;

		[RagTag("More Info Button"), HideInInspector] GameObject moreInfoButton;

		private static Material material = null;

		public int maxImageWidth;

		/// <summary>
		/// Holds the accepted "QuantityBadgeType" values; the metadata string is upper-cased before
		/// it is compared to these.
		/// </summary>
		public class QuantityBadgeType
		{
			public const string TIMES = "TIMES";
			public const string PERCENTAGE = "PERCENTAGE";
		}

		private PurchaseItem purchaseItem;

		private const string LOC_BADGE_BONUS = "Store_Badge_Bonus";
		private const string LOC_BADGE_DISCOUNT = "Store_Badge_Discount";

		/// <summary>
		/// Destroys the shared static image material and clears the reference, so the next SetImage
		/// call builds a new one.
		/// </summary>
		public static void ResetStaticVariables() {
			if(material != null) {
				UnityEngine.Object.Destroy(material);
				material = null;
			}
		}

		/// <summary>
		/// A missing or null "PurchaseItem" only skips the item pass when the key is absent; a
		/// present but non-PurchaseItem value becomes null and takes the clearing branch of the
		/// private Decorate. The generic keys below run afterwards.
		/// </summary>
		public override void Decorate(Dictionary<string, object> metaData) {
			if(metaData.ContainsKey("PurchaseItem")) {
				purchaseItem = metaData["PurchaseItem"] as PurchaseItem;
				Decorate(purchaseItem, metaData);
			}

			if(title != null) {
				title.gameObject.SetActive(metaData.ContainsKey("Title"));

				if(metaData.ContainsKey("Title")) {
					title.text = LocManager.Instance.GetLocString(metaData["Title"].ToString());
				}
			}

			if(description != null) {
				description.gameObject.SetActive(metaData.ContainsKey("Description"));

				if(metaData.ContainsKey("Description")) {
					description.text = LocManager.Instance.GetLocString(metaData["Description"].ToString());
				}
			}

			if(cornerBanner != null) {
				cornerBanner.gameObject.SetActive(metaData.ContainsKey("CornerBanner"));
				if(metaData.ContainsKey("CornerBanner") && cornerBannerLabel != null) {
					cornerBannerLabel.text = LocManager.Instance.GetLocString(metaData["CornerBanner"].ToString());
					if(metaData.ContainsKey("CornerBannerColor")) {
						// Expects an HTML-style hex colour; for example "#FF8000" becomes
						// 0xFF8000, giving r=255, g=128, b=0 and full alpha. A string that is not
						// valid hex makes int.Parse throw out of Decorate, because nothing here
						// catches it.
						string htmlColorStr = (metaData["CornerBannerColor"] as string).Replace("#", string.Empty);
						int htmlColor = int.Parse(htmlColorStr, System.Globalization.NumberStyles.HexNumber);

						byte r = (byte)((htmlColor >> 16) & 0xFF);
						byte g = (byte)((htmlColor >> 8) & 0xFF);
						byte b = (byte)((htmlColor >> 0) & 0xFF);

						cornerBanner.color = new Color32(r, g, b, 255);
					}
				}
			}

			// Runs after the item pass, so it replaces the "x{quantity}" text and visibility that
			// pass set. A non-numeric quantity clears the label instead.
			if(currentQuantity != null && metaData.ContainsKey("Quantity")) {
				currentQuantity.gameObject.SetActive(metaData.ContainsKey("ShowInTagQuantity"));

				int voucherAmount = 0;
				if(int.TryParse(metaData["Quantity"].ToString(), out voucherAmount)) {
					currentQuantity.text = string.Format("{0}x Keitai Card", voucherAmount);
				} else {
					currentQuantity.text = string.Empty;
				}
			}

			if(oldQuantity != null) {
				oldQuantity.gameObject.SetActive(metaData.ContainsKey("ShowOldQuantity"));

				if(metaData.ContainsKey("ShowOldQuantity")) {
					oldQuantity.text = string.Format("{0}x RagCoins Gratis", metaData["ShowOldQuantity"]);
				}
			}

			if(metaData.ContainsKey("Image") && itemImage != null) {
				SetImage(metaData["Image"].ToString());
			}

			if(moreInfoButton != null) {
				// The "ShowMoreInfo" value must be a boxed bool; any other type casts to null, so
				// the button stays hidden.
				moreInfoButton.SetActive(metaData.ContainsKey("MoreInfo") && metaData.ContainsKey("ShowMoreInfo") && (metaData["ShowMoreInfo"] as bool?) == true);
			}
		}

		/// <summary>
		/// With a null item, every widget the item pass would fill is blanked or hidden, and the
		/// method returns before any metadata is read.
		/// </summary>
		private void Decorate(PurchaseItem purchaseItem, Dictionary<string, object> metaData) {
			if(purchaseItem == null) {
				if(currentQuantity != null) { currentQuantity.text = string.Empty; }
				if(oldQuantity != null) { oldQuantity.text = string.Empty; }
				if(currentPrice != null) { currentPrice.text = string.Empty; }
				if(oldPrice != null) { oldPrice.text = string.Empty; }
				if(cornerBanner != null) { cornerBanner.gameObject.SetActive(false); }
				if(priceBadge != null) { priceBadge.SetActive(false); }
				if(quantityBadge != null) { quantityBadge.SetActive(false); }
				if(itemImage != null) { itemImage.mainTexture = null; }
				if(currencyType != null) { currencyType.gameObject.SetActive(false); }
				return;
			}

			if(currentQuantity != null) {
				// The label is shown only for quantities above one, but its text is always set.
				currentQuantity.gameObject.SetActive(purchaseItem.quantity > 1);
				currentQuantity.text = string.Format("x{0}", purchaseItem.quantity.ToString());
			}

			// Super Set the currency Image
			if ((metaData.ContainsKey("currencyType")) && (currencyType != null)) {
				if(currencyType is UITexture) {
					// Loads the icon from Resources under "Store/"; an unknown name yields a null
					// texture.
					Texture currencyImage = Resources.Load<Texture>("Store/" + metaData["currencyType"].ToString());
					((currencyType as UITexture)).mainTexture = currencyImage;
					(currencyType as UITexture).MarkAsChanged();
				} else if (currencyType is UISprite) {
					(currencyType as UISprite).spriteName = metaData["currencyType"].ToString();
				}
			}

			// Super Set the Set the currencyAmount
			if (currentPrice != null) {
				if (metaData.ContainsKey("currencyAmount")) {
					try {
						int amountText = 0;
						// TryParse only succeeds for a value stored as a numeric string. A boxed
						// int casts to null, fails TryParse and falls into the else branch, which
						// uses its text as a localisation key. A numeric string is multiplied by
						// the item quantity, so "50" with quantity 3 shows 150.
						if (int.TryParse(metaData["currencyAmount"] as string, out amountText)) {
							int currencyAmount = Convert.ToInt32(metaData["currencyAmount"]);
							currentPrice.text = (currencyAmount * purchaseItem.quantity).ToString();
						} else {
							// A non-numeric amount is shown as localised text, so the currency
							// icon is hidden.
							currentPrice.text = LocManager.Instance.GetLocString(metaData["currencyAmount"].ToString());

							if (currencyType != null) { currencyType.gameObject.SetActive(false); }
						}
					}
					catch (Exception)
					{
						// Do nothing
					}
				}
				else if (purchaseItem.sku.StartsWith("GARLETOR_STORE_VC_LBPG_"))
				{
					try
					{
						// Items with this SKU prefix are priced in virtual currency; the amount
						// comes from GetVCPriceFromPurchaseItem.
						currentPrice.text = GetVCPriceFromPurchaseItem(purchaseItem);
					}
					catch (Exception)
					{
						// Do nothing
					}
				}
				else
				{
					// Uses the store's already formatted price, so the separate currency icon is
					// hidden.
					currentPrice.text = purchaseItem.localizedPriceString;
					if (currencyType != null) { currencyType.gameObject.SetActive(false); }
				}	
			}

			// Super Set the Visibility of the Price Badge
			if(priceBadge != null) {
				// Sets the initial visibility; the discount branch below can still switch the
				// badge on.
				priceBadge.gameObject.SetActive((metaData.ContainsKey("ShowPriceBadge") && (metaData["ShowPriceBadge"] as bool?) == true) && metaData.ContainsKey("ShowOldPrice"));
			}

			// Super Set the Visibility of the Quantity Badge
			if(quantityBadge != null) {
				// Sets the initial visibility; the badge-type branches below may override it.
				quantityBadge.gameObject.SetActive((metaData.ContainsKey("ShowQuantityBadge") && (metaData["ShowQuantityBadge"] as bool?) == true) && metaData.ContainsKey("QuantityDivider"));
			}

			if(oldPrice != null) {
				oldPrice.gameObject.SetActive(metaData.ContainsKey("ShowOldPrice") || metaData.ContainsKey("DiscountBadgeOldCurrency"));

				if(metaData.ContainsKey("ShowOldPrice")) {
					try {
						// The "ShowOldPrice" value is a per-unit price that is multiplied by
						// quantity. A conversion failure is caught, which leaves the label text as
						// it was.
						int divideId = Convert.ToInt32(metaData["ShowOldPrice"]);
						oldPrice.text = (divideId * purchaseItem.quantity).ToString();

						if(metaData.ContainsKey("OldPrice") && topPriceBadgeLabel != null && bottomPriceBadgeLabel != null)
						{
							int oldPriceInt = Convert.ToInt32(metaData["OldPrice"]);

							float currPrice = divideId * purchaseItem.quantity;
							float compPrice = oldPriceInt * purchaseItem.quantity;

							// Discount rounds to the nearest 5%. With 100 against 75, (100-75)/100
							// = 0.25, times 20 is 5, times 5 is 25%; with 0.23 it is 4.6, which
							// rounds to 5, so it also shows 25%.
							if (currPrice > compPrice) 
							{
								float percentage = (currPrice - compPrice) / currPrice;
								int percentageInt = 5*(int)System.Math.Round(percentage * 20.0f);
								topPriceBadgeLabel.text = string.Format("{0}%", percentageInt);
								bottomPriceBadgeLabel.text = LocManager.Instance.GetLocString(LOC_BADGE_DISCOUNT);
								priceBadge.gameObject.SetActive(true);
							}
						}
					}
					catch (Exception)
					{
						// Do nothing
					}
				}
				else if(metaData.ContainsKey("DiscountBadgeOldCurrency"))
				{
					// Looks up the item being compared against by the SKU stored under this key.
					PurchaseItem comparePurchaseItem = Singleton<IAPManager>.Instance.GetUncatalogedPurchaseItemBySKU(metaData["DiscountBadgeOldCurrency"].ToString());

					if (metaData["currencyType"].ToString().StartsWith("GARLETOR_STORE_VC_"))
					{
						// Assuming its a VC Package
						try
						{
							List<ItemTxParamDTO> itemTxParams = Singleton<IAPManager>.Instance.ItemTxClient.GetItemTxParamsFromItemTxId(comparePurchaseItem.itemTx_id);
							// The first parameter with a change below one is taken as the cost and
							// negated: -40 with quantity 2 shows 80. If no such parameter exists,
							// First throws and the catch leaves the text unchanged.
							ItemTxParamDTO itemTx = itemTxParams.Where(param => param.outChangeQuantity < 1).First();
							oldPrice.text = ((-1) * itemTx.outChangeQuantity * purchaseItem.quantity).ToString();
						}
						catch (Exception)
						{
							// Do nothing
						}
					}
					else if (comparePurchaseItem != null)
					{
						oldPrice.text = comparePurchaseItem.localizedPriceString;

						if (purchaseItem.localizedPriceString != null && comparePurchaseItem.localizedPriceString != null)
						{
							// Here the compared item's price is the higher reference: 10.00
							// against 7.99 gives 0.201, which becomes 4.02, rounds to 4 and shows
							// 20%. Badge visibility is not changed here.
							float currPrice = comparePurchaseItem.priceInLocalCurrency;
							float compPrice = purchaseItem.priceInLocalCurrency;

							if (currPrice > compPrice && topPriceBadgeLabel != null && bottomPriceBadgeLabel != null)
							{
								float percentage = (currPrice - compPrice) / currPrice;
								int percentageInt = 5*(int)System.Math.Round(percentage * 20.0f);
								topPriceBadgeLabel.text = string.Format("{0}%", percentageInt);
								bottomPriceBadgeLabel.text = LocManager.Instance.GetLocString(LOC_BADGE_DISCOUNT);
							}
						}
					}
				}
			}

			if(quantityBadge != null && topQuantityBadgeLabel != null && bottomQuantityBadgeLabel != null && metaData.ContainsKey("QuantityDivider"))
			{
				// Convert.ToInt32 is outside any try, so a non-numeric divider throws out of
				// Decorate.
				int divideId = Convert.ToInt32(metaData["QuantityDivider"]);

				if(metaData.ContainsKey("QuantityBadgeType"))
				{
					// Starts from the item quantity; a "QuantityFixedBonus" value replaces it.
					int currQuantity = purchaseItem.quantity;

					if(metaData.ContainsKey("QuantityFixedBonus")) {
						currQuantity = Convert.ToInt32(metaData["QuantityFixedBonus"]);
					}

					string quantityBadgeType = QuantityBadgeType.PERCENTAGE;

					if(metaData.ContainsKey("QuantityBadgeType")) {
						quantityBadgeType = metaData["QuantityBadgeType"].ToString().ToUpper();
					}

					if(quantityBadgeType == QuantityBadgeType.TIMES)
					{
						// The ratio is shown truncated: 300/100 gives "3", and the badge appears
						// only for ratios above 1.
						float timesVal = (float)currQuantity / (float)divideId;
						topQuantityBadgeLabel.text = string.Format("{0}", (int)timesVal);
						bottomQuantityBadgeLabel.text = LocManager.Instance.GetLocString(LOC_BADGE_BONUS);
						quantityBadge.SetActive(timesVal > 1.0f);
					}
					else if(quantityBadgeType == QuantityBadgeType.PERCENTAGE)
					{
						float percentageVal = (float)currQuantity / (float)divideId;
						// 150/100 = 1.5, times 20 is 30, times 5 is 150, and minus 100 shows
						// "%50". The badge is visible for any positive ratio, including one that
						// rounds to "%0".
						int percentageInt = 5*(int)System.Math.Round(percentageVal * 20.0f);

						percentageInt -= 100;

						topQuantityBadgeLabel.text = string.Format("%{0}", percentageInt);
						bottomQuantityBadgeLabel.text = LocManager.Instance.GetLocString(LOC_BADGE_BONUS);
						quantityBadge.gameObject.SetActive(percentageVal > 0.0f);
					}
					else
					{
						quantityBadge.SetActive(false);
					}
				}
			}

			if(itemImage != null && !string.IsNullOrEmpty(purchaseItem.cmsImageName)) {
				// The image name may list several comma-separated names; only the first is loaded.
				string[] iconAttempts = purchaseItem.cmsImageName.Split(',');
				SetImage( iconAttempts[0] );
			}
		}

		/// <summary>
		/// Reads the purchaseItem field assigned in Decorate. It negates the first parameter with a
		/// change below one and multiplies it by quantity.
		/// </summary>
		private string GetVCPriceFromPurchaseItem(PurchaseItem item)
		{
			if (purchaseItem.itemTx_id != -1)
			{
				List<ItemTxParamDTO> itemTxParams = Singleton<IAPManager>.Instance.ItemTxClient.GetItemTxParamsFromItemTxId(purchaseItem.itemTx_id);
				ItemTxParamDTO itemTx = itemTxParams.Where(param => param.outChangeQuantity < 1).First();
				return ((-1) * itemTx.outChangeQuantity * purchaseItem.quantity).ToString();
			}

			// Returned when the item has no transaction id (-1), and shown as the price text.
			return "Error";
		}
		
		private void SetImage(string imageName) {
			LoadingAirLock permanentUILoader = Singleton<BlackLoadingAirLocks>.Instance.GetUIPermanentAirLock();
			// The asset comes from the permanent UI loader; a missing asset or a non-Texture2D
			// asset gives a null texture.
			Texture2D productImage = permanentUILoader.GetAsset(imageName) as Texture2D;

			if(itemImage != null) {
				// The masked-eraser material is created once and shared by all decorators until
				// ResetStaticVariables destroys it.
				if(material == null) {
					material = new Material(Shader.Find("Unlit/Transparent Masked Eraser"));
				}

				itemImage.mainTexture = productImage;
				itemImage.material = material;
				// Marks the widget as changed so that the new texture and material are redrawn.
				itemImage.MarkAsChanged();
			}
		}
	}
}
