/*
 * Wire shapes for the in-app purchase service: request classes tagged with a route, their response
 * classes, and several DTOs that write and read themselves through BinaryWriter and BinaryReader.
 * Every field goes out in a fixed order, and each nullable string or nested object is preceded by
 * a marker byte, 0 for null and 1 for present. Arrays add an Int32 count after their marker and
 * then a marker per element. Deserialize must consume exactly what Serialize produced, so adding,
 * dropping or reordering a field in one method needs the same change in the other and makes
 * previously written streams unreadable. GetCatalogsResponse nests CatalogEntryDTO, which nests
 * PurchaseItemTxDTO, which nests PurchasePriceDTO and PurchaseRestriction, so one Serialize call
 * writes the whole tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using online.common.services.photon;
using online.db;
using DordaLia;
using online.common.services.itemtx;

namespace online.common.services.iap
{
	/// <summary>
	/// Purchase limit attached to one store item; PurchaseItemTxDTO writes it inline after its own
	/// marker byte.
	/// </summary>
	public class PurchaseRestriction : ICustomSerializer<PurchaseRestriction>
	{
		/// <summary>
		/// The only values the RestrictionPeriod setter accepts, compared as exact, case-sensitive
		/// strings.
		/// </summary>
		public const string DAILY = "DAILY";
		public const string MONTHLY = "MONTHLY";
		public const string WEEKLY = "WEEKLY";
		public const string FOREVER = "FOREVER";
		public const string UNRESTRICTED = "UNRESTRICTED";

		/// <summary>
		/// Stays null until the setter first runs, so a freshly constructed instance reports a null
		/// period, while assigning null stores UNRESTRICTED instead.
		/// </summary>
		private string _period;

		public PurchaseRestriction ()
		{}

		public int MaxPurchasesPerPeriod { get; set; }

		public bool ReplaceIfRestricted { get; set; }

		public string RestrictionPeriod
		{
			get { return _period; }
			// Null is normalized to UNRESTRICTED, so null is never stored through this path; any
			// other string outside the five constants throws ArgumentException, e.g. "daily" fails
			// because the comparison is ordinal.
			set { 
				// validate
				if (value == null) _period = ("UNRESTRICTED");
				else if (value == "DAILY" || 
				         value == "WEEKLY" ||
				         value == "MONTHLY" ||
				         value == "FOREVER" ||
				         value == "UNRESTRICTED")
				{
					_period = value; 
				}
				else 
					throw new ArgumentException("Attempted to set RestrictionPeriod to unconfigured field: " + value);
			}
		}

		public int? PurchasesThisPeriod { get; set; }

		public DateTime? CreatedOn { get; set; }

		/// <summary>
		/// Layout: Int32 limit, bool flag, period marker plus string, then the two nullable values
		/// each as a bool flag followed by the value when set. The period marker is 0 only when the
		/// setter was never called.
		/// </summary>
		public virtual void Serialize(BinaryWriter s)
		{
			s.Write (MaxPurchasesPerPeriod);
			s.Write (ReplaceIfRestricted);
			// Serialize writes _period as is, but reading it back goes through the validating
			// setter.
			if (RestrictionPeriod == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (RestrictionPeriod);
			}

			SerializeNullable(PurchasesThisPeriod, s);
			SerializeNullable(CreatedOn, s);
		}

		/// <summary>
		/// Writes the HasValue flag and the value only when present, so null costs one byte and 5
		/// costs one byte plus four.
		/// </summary>
		public void SerializeNullable(int? v, BinaryWriter s)
		{
			s.Write (v.HasValue);
			if (v.HasValue) s.Write (v.Value);
		}

		/// <summary>
		/// Only Ticks are stored, not Kind, so the value read back always has
		/// DateTimeKind.Unspecified.
		/// </summary>
		public void SerializeNullable(DateTime? v, BinaryWriter s)
		{
			s.Write (v.HasValue);
			if (v.HasValue) s.Write (v.Value.Ticks);
		}

		/// <summary>
		/// Reads in the same order as Serialize. A period marker of 0 routes null through the
		/// setter, so the result is UNRESTRICTED rather than null, and a stored period outside the
		/// allowed five throws here.
		/// </summary>
		public virtual void Deserialize(BinaryReader s)
		{
			MaxPurchasesPerPeriod = s.ReadInt32 ();
			ReplaceIfRestricted = s.ReadBoolean ();
			if (s.ReadByte () == 0) 
				RestrictionPeriod = null;
			else 
				RestrictionPeriod = s.ReadString();

			PurchasesThisPeriod = DeserializeNullable_int (s);
			CreatedOn = DeserializeNullable_DateTime (s);
		}

		/// <summary>
		/// Must mirror SerializeNullable(int?) exactly; reading the Int32 without checking the flag
		/// would shift every field that follows.
		/// </summary>
		public int? DeserializeNullable_int(BinaryReader s)
		{
			int? r = null;
			if (s.ReadBoolean()) r = s.ReadInt32();
			return r;
		}

		/// <summary>
		/// Rebuilds from ticks; ticks outside DateTime's range make the constructor throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		public DateTime? DeserializeNullable_DateTime(BinaryReader s)
		{
			DateTime? r = null;
			if (s.ReadBoolean()) r = new DateTime(s.ReadInt64());
			return r;
		}
	}

	/// <summary>
	/// One store item as sent to clients; CatalogEntryDTO.items holds arrays of these and
	/// PurchaseResult returns one for the item redeemed.
	/// </summary>
	public class PurchaseItemTxDTO : ICustomSerializer<PurchaseItemTxDTO>
	{
		public PurchaseItemTxDTO ()
		{}

		public long id { get; set; }
		public string productId { get; set; }
		public long itemTx_id { get; set; }
		public bool isVisible { get; set; }
		public int priority { get; set; }
		public string meta { get; set; }
		public int qty { get; set; }
		public string cmsImageName { get; set; }
		public string offerToken { get; set; }
		public string catalogName { get; set; }
		public string TxProgram { get; set; }
		public PurchasePriceDTO PurchasePrice { get; set; }
		public PurchaseRestriction PurchaseRestriction { get; set; }

		/// <summary>
		/// Order: id, productId, itemTx_id, isVisible, priority, meta, qty, cmsImageName,
		/// offerToken, catalogName, TxProgram, PurchasePrice, PurchaseRestriction. Each string and
		/// nested object carries a 0/1 marker, and scalars are written raw.
		/// </summary>
		public virtual void Serialize(BinaryWriter s)
		{
			s.Write (id);
			if (productId == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (productId);
			}
			s.Write (itemTx_id);
			s.Write (isVisible);
			s.Write (priority);
			if (meta == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (meta);
			}
			s.Write (qty);
			if (cmsImageName == null) s.Write((byte)0);
			else 
			{
				s.Write ((byte)1);
				s.Write (cmsImageName);
			}
			if (offerToken == null) s.Write((byte)0);
			else 
			{
				s.Write ((byte)1);
				s.Write (offerToken);
			}
			if (catalogName == null) s.Write((byte)0);
			else 
			{
				s.Write ((byte)1);
				s.Write (catalogName);
			}

			if (TxProgram == null) s.Write((byte)0);
			else 
			{
				s.Write ((byte)1);
				s.Write (TxProgram);
			}

			// The nested serializer writes into the same stream, so its bytes sit between this
			// marker and the restriction marker.
			if (PurchasePrice == null) s.Write((byte)0);
			else 
			{
				s.Write ((byte)1);
				PurchasePrice.Serialize (s);
			}

			if (this.PurchaseRestriction == null) s.Write((byte)0);
			else
			{
				s.Write((byte)1);
				this.PurchaseRestriction.Serialize(s);
			}
		}

		/// <summary>
		/// Mirrors Serialize field by field. String markers treat any nonzero byte as present,
		/// while the two nested objects need exactly 1 and any other byte leaves them null.
		/// </summary>
		public virtual void Deserialize(BinaryReader s)
		{
			id = s.ReadInt64();
			if (s.ReadByte() == 0) productId = null;
			else productId = s.ReadString();
			itemTx_id = s.ReadInt64();
			isVisible = s.ReadBoolean();
			priority = s.ReadInt32 ();
			if (s.ReadByte() == 0) meta = null;
			else meta = s.ReadString();
			qty = s.ReadInt32 ();
			if (s.ReadByte() == 0) cmsImageName = null;
			else cmsImageName = s.ReadString ();
			if (s.ReadByte() == 0) offerToken = null;
			else offerToken = s.ReadString ();
			if (s.ReadByte() == 0) catalogName = null;
			else catalogName = s.ReadString ();
			if (s.ReadByte() == 0) TxProgram = null;
			else TxProgram = s.ReadString ();

			// A fresh instance is created before the marker is read and then dropped when the
			// marker is not 1.
			PurchasePrice = new PurchasePriceDTO ();
			if (s.ReadByte () == 1) 
				PurchasePrice.Deserialize (s);
			else
				PurchasePrice = null;

			// Reading the restriction runs the RestrictionPeriod setter, so an unknown period
			// string in the stream aborts the whole item with ArgumentException.
			this.PurchaseRestriction = new PurchaseRestriction ();
			if (s.ReadByte() == 1)
			{
				this.PurchaseRestriction.Deserialize(s);
			}
			else
				this.PurchaseRestriction = null;
		}
	}

	[RhAuthenticated]
	[RhRoute ("/iap/startIapSystem", "POST")]
	public class StartIapSystemRequest
	{
		public StartIapSystemRequest ()
		{}	

		/// <summary>
		/// Both the store catalog and the offer catalogs are identified by name, hash and
		/// creationDate, not sent in full.
		/// </summary>
		public CatalogUID storeCatalog { get; set; }
		public CatalogUID[] offerCatalogs { get; set; }
		public string ExternalStoreUserId { get; set; }
		public string StoreDataset { get; set; }
	}

	/// <summary>
	/// Version key for a catalog; CatalogEntryDTO carries matching hash and creationDate fields, so
	/// the two can be compared.
	/// </summary>
	public class CatalogUID
	{
		public CatalogUID ()
		{}

		public string name { get; set; } // name of catalog
		public string hash { get; set; } // hash of whole catalog
		public long creationDate { get; set; }
	}

	public class StartIapSystemResponse
	{
		public StartIapSystemResponse ()
		{}

		// the storeItems for show
		public PurchaseItemTxDTO[] purchaseItems { get; set; }
		public string storeCatalogName { get; set; }

		// catalog
		public GetCatalogsResponse catalogsResponse { get; set; }

		// Escrow rewards from consumable items that were not redeemed.
		// These are restored in StartIap.
		public ClaimEscrowRewardsResponse escrowRewards { get; set; }

		// check if the server know's about e.g. the server data corrupted
		public string dataCRC { get; set; }
		public string dataSignature { get; set; }

		public int watchAdCount { get; set; }

		public string bundleId { get; set; }

		public string Country { get; set; }
		public string Currency { get; set; }
	}

	[RhRoute("/iap/verify", "POST")]
	[RhAuthenticated]
	public class VerifyPurchaseRequest
	{
		public VerifyPurchaseRequest ()
		{}	
		public PurchaseRequest[] requests { get; set; }
	}

	public class VerifyPurchaseResponse
	{
		public VerifyPurchaseResponse ()
		{}
		public PurchaseResult[] results { get; set; }
	}

	public class PurchaseRequest
	{
		public PurchaseRequest ()
		{}
		public string productId { get; set; } // if you have to know to know what has been purchased, then it's in here
		public string receipt { get; set; } // if you have to know to know what has been purchased, then it's in here
		public float price { get; set; } // the price of the product
		public string currencyType { get; set; } // the currency type of the purchase
		public string cookie { get; set; } // for the client to correlate responses
	}

	/// <summary>
	/// Unlike PurchaseRequest it carries no receipt, price or currency, only the product and the
	/// correlation cookie.
	/// </summary>
	public class VCPurchaseRequest
	{
		public VCPurchaseRequest ()
		{}
		public string productId { get; set; } // if you have to know to know what has been purchased, then it's in here
		public string cookie { get; set; } // for the client to correlate responses
	}

	[RhRoute("/iap/vcVerify", "POST")]
	[RhAuthenticated]
	public class VerifyVCPurchaseRequest
	{
		public VerifyVCPurchaseRequest ()
		{}	
		public VCPurchaseRequest[] requests { get; set; }
	}

	public class VerifyVCPurchaseResponse
	{
		public VerifyVCPurchaseResponse ()
		{}
		public VCVerifyPurchaseResult[] results { get; set; }
	}


	/// <summary>
	/// The only iap route here without RhAuthenticated.
	/// </summary>
	[RhRoute("/iap/catalogs", "POST")]
	public class GetCatalogsRequest
	{
		public GetCatalogsRequest ()
		{}	
		public CatalogUID[] catalogs { get; set; }
		public string country { get; set; }
		public string currency { get; set; }
		public string dataset { get; set; }
	}
	public class GetCatalogsResponse : ICustomSerializer<GetCatalogsResponse>
	{
		public GetCatalogsResponse ()
		{}	
		public CatalogEntryDTO[] catalogs { get; set; }

		/// <summary>
		/// Writes a marker, then the count, then a marker and body per entry; e.g. two entries with
		/// the second null gives 1, 2, 1, first entry's bytes, 0.
		/// </summary>
		public virtual void Serialize(BinaryWriter s)
		{
			if (catalogs == null) s.Write ((byte)0);
			else 
			{
				s.Write ((byte)1);
				s.Write (catalogs.Length);
				for (int i = 0, n = catalogs.Length; i < n; ++i)
				{
					if (catalogs [i] == null) s.Write ((byte)0);
					else 
					{
						s.Write((byte)1);
						catalogs[i].Serialize(s);
					}
				}
			}
		}

		/// <summary>
		/// The array is sized from the stored count before any entry is read; a count of 0 comes
		/// back as an empty array, distinct from null, and a negative count makes the allocation
		/// throw OverflowException.
		/// </summary>
		public virtual void Deserialize(BinaryReader s)
		{
			if (s.ReadByte () == 1) 
			{
				catalogs = new CatalogEntryDTO[s.ReadInt32()];
				for (int i = 0, n = catalogs.Length; i < n; ++i)
				{
					if (s.ReadByte () == 1)
					{
						catalogs [i] = new CatalogEntryDTO ();
						catalogs [i].Deserialize (s);
					}
					else
						catalogs [i] = null;
				}
			} 
			else
				catalogs = null;
		}
	}
	/// <summary>
	/// One named catalog: its items, catalog-wide JSON fields, and the hash and creationDate that
	/// identify its version.
	/// </summary>
	public class CatalogEntryDTO : ICustomSerializer<CatalogEntryDTO>
	{
		public CatalogEntryDTO ()
		{}

		public string name { get; set; }
		public PurchaseItemTxDTO[] items { get; set; }

		// The response 
		public string cmsImageNames { get; set; } // JSON - catalog-wide list of server hosted icon art. Static
		public string meta { get; set; } // JSON - special hooks for the catalog. Can be anything.
		public string hash { get; set; } // hash of whole catalog
		public long creationDate { get; set; }

		/// <summary>
		/// Order: name, items as marker, count and per-item marker, cmsImageNames, meta, hash, then
		/// creationDate as a raw Int64 with no marker.
		/// </summary>
		public virtual void Serialize(BinaryWriter s)
		{
			if (name == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (name);
			}
			if (items == null) s.Write((byte)0);
			else 
			{
				s.Write ((byte)1);
				s.Write (items.Length);
				for (int i = 0, n = items.Length; i < n; ++i)
				{
					if (items [i] == null) s.Write ((byte)0);
					else 
					{
						s.Write((byte)1);
						items[i].Serialize(s);
					}
				}
			}
			if (cmsImageNames == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (cmsImageNames);
			}
			if (meta == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (meta);
			}
			if (hash == null) s.Write((byte)0);
			else 
			{
				s.Write((byte)1);
				s.Write (hash);
			}
			s.Write (creationDate);
		}

		/// <summary>
		/// Items use the same count-then-marker scheme as GetCatalogsResponse, and an item marker
		/// other than 1 leaves that slot null; creationDate is read last and unconditionally.
		/// </summary>
		public virtual void Deserialize(BinaryReader s)
		{
			if (s.ReadByte() == 0) name = null;
			else name = s.ReadString();
			if (s.ReadByte () == 1) 
			{
				items = new PurchaseItemTxDTO[s.ReadInt32()];
				for (int i = 0, n = items.Length; i < n; ++i)
				{
					if (s.ReadByte () == 1)
					{
						items [i] = new PurchaseItemTxDTO ();
						items [i].Deserialize (s);
					}
					else
						items [i] = null;
				}
			} 
			else
				items = null;
			if (s.ReadByte() == 0) cmsImageNames = null;
			else cmsImageNames = s.ReadString();
			if (s.ReadByte() == 0) meta = null;
			else meta = s.ReadString();
			if (s.ReadByte() == 0) hash = null;
			else hash = s.ReadString();
			creationDate = s.ReadInt64 ();
		}
	}

	public class PurchaseResult
	{
		/// <summary>
		/// Declared on PurchaseResult itself rather than inside Result, so it is referenced as
		/// PurchaseResult.CANCELED_TRANSACTION.
		/// </summary>
		public const string CANCELED_TRANSACTION = "CANCELED_TRANSACTION";
		/// <summary>
		/// Values meant for the result string; the property is an unrestricted string.
		/// </summary>
		public static class Result
		{
			public const string NONE = "NONE";
			public const string SUCCESS = "SUCCESS";
			public const string PREVIOUSLY_REDEEMED = "PREVIOUSLY_REDEEMED";
			public const string USED_BY_ANOTHER_USER = "USED_BY_ANOTHER_USER";
			public const string WRONG_PRODUCT = "WRONG_PRODUCT";
			public const string INVALID_RECEIPT = "INVALID_RECEIPT";
			public const string ITEMTX_FAILED = "ITEMTX_FAILED";
			public const string TIMEOUT = "TIMEOUT";
			public const string GATEWAY_UNKNOWNERROR = "GATEWAY_UNKNOWNERROR";
			public const string GATEWAY_4XX_ERROR = "GATEWAY_4XX_ERROR";
			public const string GATEWAY_NOTFOUND = "GATEWAY_NOTFOUND";
			public const string REACHED_DAILY_LIMIT = "REACHED_DAILY_LIMIT";
		}
		public PurchaseResult ()
		{}
		public string result { get; set; }
		public online.common.services.itemtx.ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
		public string remoteServerResponse { get; set; } // Response from Google/Apple verification service
		public UserInfo wrongUserInfo { get; set; }
		public string productId { get; set; } // if you have to know to know what has been purchased, then it's in here
		public string receipt { get; set; } // if you have to know to know what has been purchased, then it's in here
		public float price { get; set; } // the price of the product	
		public string currencyType { get; set; } // the currency type of the purchase
		public string cookie {get;set;} // for the client to correlate responses
		public float exchangeRateToUSD { get; set; } // to calc price if needed

		/// <summary>
		/// Computed on every read, e.g. price 4.99 at rate 0.5 gives about 2.495; a rate left at
		/// its default of 0 yields 0.
		/// </summary>
		public float priceInUSD { get { return price * exchangeRateToUSD; } }

		public DateTime purchaseTime { get; set; } // the iap timestamp
		public DateTime redemptionTime { get; set; } // the iap timestamp

		// for a successful result we always return the marketItem redeemed
		public PurchaseItemTxDTO PurchaseItemTxDTO { get; set; }

		// optional responses from things like promotions, Leanplum, other services.
		public System.Collections.Generic.Dictionary<string, string> responses { get; set; }
	}

	public class VCVerifyPurchaseResult
	{
		/// <summary>
		/// Shares several codes with PurchaseResult.Result but adds PURCHASE_RESTRICTION_FAILED and
		/// EXPIRED and has no gateway, daily-limit or redemption-conflict codes.
		/// </summary>
		public static class Result
		{
			public const string NONE = "NONE";
			public const string SUCCESS = "SUCCESS";
			public const string WRONG_PRODUCT = "WRONG_PRODUCT";
			public const string INVALID_RECEIPT = "INVALID_RECEIPT";
			public const string ITEMTX_FAILED = "ITEMTX_FAILED";
			public const string TIMEOUT = "TIMEOUT";
			public const string PURCHASE_RESTRICTION_FAILED = "PURCHASE_RESTRICTION_FAILED";
			public const string EXPIRED = "EXPIRED"; // had a diff restriction before, can't use this item tx product now
		}
		public VCVerifyPurchaseResult ()
		{}
		public string result { get; set; }
		public online.common.services.itemtx.ItemTxResponse.TxOutputDTO itemTxOutput { get; set; }
		public string productId { get; set; } // iapCatalogId of item in the IAP Catalog
		public string cookie {get;set;} // for the client to correlate responses

		public DateTime purchaseTime { get; set; } // the iap timestamp
		public DateTime redemptionTime { get; set; } // the iap timestamp

		// for a successful result we always return the marketItem redeemed
		public PurchaseItemTxDTO PurchaseItemTxDTO { get; set; }

		// optional responses from things like promotions, Leanplum, other services.
		public System.Collections.Generic.Dictionary<string, string> responses { get; set; }
	}

	public class PurchaseAggregate
	{
		public PurchaseAggregate ()
		{}
		public float totalPurchasedInUSD { get; set; }
		public int numberOfPurchases { get; set; }
	}

	[RhRoute("/iap/claimEscrowRewards", "POST")]
	[RhAuthenticated]
	public class ClaimEscrowRewardsRequest 
	{
		public ClaimEscrowRewardsRequest ()
		{}	
	}

	/// <summary>
	/// Holds whole VerifyPurchaseResponse batches, each with its own results array, rather than one
	/// flat list of results.
	/// </summary>
	public class ClaimEscrowRewardsResponse 
	{
		public ClaimEscrowRewardsResponse ()
		{}

		public List<VerifyPurchaseResponse> verifiedRewards { get; set; }
	}

	[RhRoute("/iap/checkForUnresolvedPurchases", "POST")]
	[RhAuthenticated]
	public class CheckForUnresolvedPurchasesRequest 
	{
		public CheckForUnresolvedPurchasesRequest ()
		{}	
	}

	/// <summary>
	/// Same shape as ClaimEscrowRewardsResponse: a list of VerifyPurchaseResponse batches.
	/// </summary>
	public class CheckForUnresolvedPurchasesResponse 
	{
		public CheckForUnresolvedPurchasesResponse ()
		{}

		public List<VerifyPurchaseResponse> verifiedPurchases { get; set; }
	}

	/// <summary>
	/// AddPendingPurchaseResponse answers with an OrderId string, and CancelPendingPurchaseRequest
	/// sends an OrderId string with the same PlatformUserId field.
	/// </summary>
	[RhRoute("/iap/addPurchaseTransaction", "POST")]
	[RhAuthenticated]
	public class AddPendingPurchaseRequest
	{
		public AddPendingPurchaseRequest ()
		{}

		public string PlatformUserId { get; set; }
		public string Description { get; set; }
		public string Language { get; set; }
		public string OfferToken { get; set; }
	}

	public class AddPendingPurchaseResponse
	{
		public AddPendingPurchaseResponse ()
		{}

		public string OrderId { get; set; }
	}

	[RhRoute("/iap/cancelPurchaseTransaction", "POST")]
	[RhAuthenticated]
	public class CancelPendingPurchaseRequest
	{
		public CancelPendingPurchaseRequest ()
		{}

		public string PlatformUserId { get; set; }
		public string PurchaseClientType { get; set; }
		public string OrderId { get; set; }
	}

	public class CancelPendingPurchaseResponse
	{
		public CancelPendingPurchaseResponse ()
		{}

	}

	public class PurchasePriceDTO : ICustomSerializer<PurchasePriceDTO>
	{
		public PurchasePriceDTO ()
		{}

		// DB columns
		public long Id { get; set; }
		public string Sku { get; set; }
		public float Price { get; set; }
		public string Currency { get; set; }
		public string Country { get; set; }

		/// <summary>
		/// Same marker scheme in ternary form: Id, Sku marker and value, Price as a 4-byte float,
		/// then Currency and Country each with a marker.
		/// </summary>
		public virtual void Serialize(BinaryWriter s)
		{
			s.Write (Id);
			s.Write (Sku == null ? (byte)0 : (byte)1);
			if (Sku != null)
				s.Write (Sku);
			s.Write (Price);
			s.Write (Currency == null ? (byte)0 : (byte)1);
			if (Currency != null)
				s.Write (Currency);
			s.Write (Country == null ? (byte)0 : (byte)1);
			if (Country != null)
				s.Write (Country);
		}

		/// <summary>
		/// In each conditional ReadByte runs before ReadString, which keeps the read order
		/// identical to the write order.
		/// </summary>
		public virtual void Deserialize(BinaryReader s)
		{
			Id = s.ReadInt64 ();
			Sku = s.ReadByte () == 0 ? null : s.ReadString ();
			Price = s.ReadSingle ();
			Currency = s.ReadByte () == 0 ? null : s.ReadString ();
			Country = s.ReadByte () == 0 ? null : s.ReadString ();
		}
	}

}
