/*
 * Decides what state a starter-style offer pack is in for the player: not eligible, purchased,
 * offered, available or expired. ComputeOfferState loads the versioned offer definition and builds
 * display data from the first item of its store catalog. It then checks quest eligibility,
 * ownership, the expiry window and the retrigger rule, in that order. Duration, the retrigger
 * switch and interval, and the required quest come from Leanplum variables keyed by the definition
 * name, and override definition values where they parse. Offer start times are read from and
 * written to the offer pack client under a per-offer key.
 */
using blackcomb.common.services.quest;
using blackcomb.common;
using Lornetro;
using TalviNia;
using TalviNia.Analytics;
using TalviNia.Store;
using System.Collections.Generic;
using System;
using System.Linq;
using JsonFx.Json;
using common.x.systemex;
using common.x.tinyjson;

public class StarterPackManager
{
	public StarterPackManager ()
	{
	}
	
	public class MetaKey {
		public const string REQUIRED_QUEST = "questId";
	}
	
	public class LeanplumKey {
		public const string RETRIGGER_ENABLED = "offerPack.{0}.retriggerEnabled";
		public const string RETRIGGER_INTERVAL = "offerPack.{0}.retriggerTime";
		public const string OFFER_DURATION = "offerPack.{0}.duration";
	}
	
	public class DataKey {
		public const string LAST_OFFERED = "offerPack_{0}_lastOffered";
	}

	public PurchaseCatalog GetStarterPackCatalog (int offerType)
	{
		// The Leanplum variable is a comma-separated list of catalog ids indexed by offer type, so
		// "a,b" with type 1 gives "b"; a type past the end of the list throws.
		string[] items = LeanplumManager.variables["starterPacks.fileNames"].valueString.Split(new[]{ ',' }).ToArray();

		string catalogId = items[offerType];

		var catalog = IAPManager.Instance.GetPurchaseCatalog(catalogId);

		return catalog;
	}
	
	private string GetVersionKeyForOfferType (int offerType)
	{
		// Maps offer type to its data-version key. Only 0 and 1 are known; any other type throws,
		// which also stops ComputeOfferState for unknown types.
		switch (offerType) {
		case 0:
			return "STARTER_PACK";
			
		case 1:
			return "LARGE_STARTER_PACK";
		default:
			throw new Exception (string.Format ("Unrecognized offer type {0}", offerType));
		}
	}
	
	public StarterPackData ComputeOfferState (int offerType, StarterPackOfferButton offerButton)
	{
		DateTime serverUtcNow = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.GetValueOrDefault(DateTime.UtcNow);
		string offerStartVersionKey = GetVersionKeyForOfferType (offerType);
		int offerDataVersion = BlackcombOnlineManager.Instance.DataVersionProvider.GetVersionForData (offerStartVersionKey);
		SimOfferPackDefinition offerPackDef = GameLoader.DataManager.GetTunableObjectOfType (SimDataTypes.OfferPack, offerType, offerDataVersion) as SimOfferPackDefinition;
		// A null result means the catalog was not found, and the whole computation then returns
		// null.
		StarterPackData offerData = GetOfferData (offerPackDef, offerButton);
	
		if (offerData == null) {
			return null;
		}

		BlackcombQuestDTO requiredQuest = null;
		// Eligibility runs first because it also yields the required quest, whose first success
		// time IsOfferExpired uses as the default offer start.
		if (!IsEligible (offerPackDef, out requiredQuest)) {
			offerData.offerState = StarterPackData.OfferState.NOT_ELIGIBLE;
			return offerData;
		}
		
		string activeOffer = string.Empty;

		// short circuit if offer was purchased
		if (IsOfferPurchased (offerData)) {
			offerData.offerState = StarterPackData.OfferState.PURCHASED;
			return offerData;
		}

		string offerStartKey = string.Format (offerStartVersionKey, offerPackDef.name);
		bool isExpired = IsOfferExpired (offerPackDef, offerStartKey, offerData, requiredQuest, serverUtcNow);
		bool isTriggered = false;
		
		// The interval is read and the client asked only when retriggering is switched on.
		// Otherwise isTriggered stays false and an expired offer cannot restart.
		if (IsRetriggerEnabled (offerPackDef)) {
			long retriggerInterval = GetRetriggerIntervalMin (offerPackDef);
			isTriggered = BlackcombOnlineManager.Instance.Client.OfferPackClient.IsOfferRetriggered(BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider, offerStartKey, retriggerInterval, requiredQuest);
		}

		// An expired offer that has retriggered restarts now: the stored start is updated, and the
		// returned data carries the current server time as its start.
		if (isExpired && isTriggered) {
			UpdateLastOfferedTime(offerStartKey);
			offerData.offerStart = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.GetValueOrDefault(DateTime.UtcNow);
			offerData.offerState = StarterPackData.OfferState.OFFERED;
			return offerData;
		}

		DateTime? lastShownTime = SpecialOffersHelper.LoadLastShownTime (SpecialOffersOffer.KEY_STARTER_LAST_SHOWN, offerType);		
		bool hasLastShown = lastShownTime.HasValue || activeOffer == Helper.STRING_EMPTY;
		
		// An unexpired offer is OFFERED when hasLastShown is false and AVAILABLE otherwise; an
		// expired one that did not retrigger falls through to EXPIRED.
		if (!isExpired && !hasLastShown) {
			offerData.offerState = StarterPackData.OfferState.OFFERED;
			return offerData;
		}
		
		if (!isExpired) {
			offerData.offerState = StarterPackData.OfferState.AVAILABLE;
			return offerData;
		}

		offerData.offerState = StarterPackData.OfferState.EXPIRED;
		return offerData;
	}
	
	/// <summary>
	/// Steps for getting the retrigger boolean for a given offer pack
	/// </summary>
	/// <returns><c>true</c>, if retrigger is enabled, <c>false</c> otherwise.</returns>
	/// <param name="offerDef">Offer def.</param>
	private bool IsRetriggerEnabled (SimOfferPackDefinition offerDef) {
		string leanplumKey = string.Format (LeanplumKey.RETRIGGER_ENABLED, offerDef.name);
		string retriggerEnabled = LeanplumManager.Instance.GetVariable(leanplumKey).valueString;
		bool retrigger = false;
		
		// A missing or unparseable value logs an error and leaves retriggering off.
		if (!bool.TryParse(retriggerEnabled, out retrigger)) {
			GARLETORDebug.LogError (string.Format ("Bad boolean value for RETRIGGER_ENABLED leanplum key: {0}", retriggerEnabled));
		}
		
		return retrigger;
	}
	
	/// <summary>
	/// Steps for getting retrigger interval for given offer pack
	/// </summary>
	/// <returns>The retrigger interval.</returns>
	private long GetRetriggerIntervalMin (SimOfferPackDefinition offerDef) {
		string leanplumKey = string.Format (LeanplumKey.RETRIGGER_INTERVAL, offerDef.name);
		string retriggerIntervalStr = LeanplumManager.Instance.GetVariable(leanplumKey).valueString;
		long retriggerInterval = -1;
		
		// The value is in minutes. When it does not parse, TryParse sets the result to 0, so 0
		// rather than the initial -1 is returned.
		if (!long.TryParse(retriggerIntervalStr, out retriggerInterval)) {
			GARLETORDebug.LogError (string.Format ("Invalid LeanPlum retrigger time for key {0}", leanplumKey));
		}
		
		return retriggerInterval;
	}
	
	/// <summary>
	/// Deserializes raw meta string into dictionary
	/// </summary>
	/// <returns>The meta.</returns>
	/// <param name="meta">Meta.</param>
	private Dictionary<string,string> DeserializeMeta (string meta) {
		// Null or empty meta gives an empty map, so callers can look up keys without a null check.
		if (string.IsNullOrEmpty (meta)) {
			GARLETORDebug.LogError ("DeserializeMeta() could not deserialize null meta string");
			return new Dictionary<string,string>(0);		
		}
		
		string substitutedMeta = ConvertEscapeChars.Substitute (meta);
		Dictionary<string,string> metaData = JSON.Load(substitutedMeta).Make<Dictionary<string,string>> ();
		return metaData;
	}
	
	/// <summary>
	/// Steps for verifying if player has met incident requirement to see offer pack
	/// </summary>
	/// <returns><c>true</c>, if eligible, <c>false</c> otherwise.</returns>
	/// <param name="offerDef">Offer def.</param>
	/// <param name="requiredQuest">Required quest.</param>
	private bool IsEligible (SimOfferPackDefinition offerDef, out BlackcombQuestDTO requiredQuest) {
		// grab the quest id
		Dictionary<int, BlackcombQuestDTO> questDict = BlackcombOnlineManager.Instance.Client.QuestClient.QuestIntancesByDefId;
		Dictionary<string,string> metaData = DeserializeMeta (offerDef.meta);		
		
		int requiredQuestId = -1;
		string requiredQuestStr = string.Empty;
		
		// get tutorial complete offer pack quest id from offer pack meta
		if (metaData.TryGetValue (MetaKey.REQUIRED_QUEST, out requiredQuestStr)) {
			int.TryParse (requiredQuestStr, out requiredQuestId);
		}
		
		// get starter pack quest id from starter pack leanplum
		string leanplumRequiredStarterQuestIdStr = offerDef.id == 0 ? LeanplumManager.Instance.GetVariable ("offerPack.starterPack.questId").valueString : LeanplumManager.Instance.GetVariable ("offerPack.largeStarterPack.questId").valueString;
		
		// A non-empty Leanplum quest id replaces the one from the definition meta. Offer id 0
		// reads the starter pack variable, and any other id reads the large starter pack one.
		if (!string.IsNullOrEmpty(leanplumRequiredStarterQuestIdStr) && !int.TryParse (leanplumRequiredStarterQuestIdStr, out requiredQuestId)) {
			GARLETORDebug.LogError (string.Format ("Could not parse starter overriding starter pack questId: {0}", leanplumRequiredStarterQuestIdStr));
		}
		
		// Eligible only when the player has an instance of the required quest and that quest has a
		// first success time; with no id from either source, the lookup uses -1.
		return questDict.TryGetValue(requiredQuestId, out requiredQuest) && requiredQuest.firstTimeSuccess.HasValue;
	}
	
	private StarterPackData GetOfferData (SimOfferPackDefinition offerDef, StarterPackOfferButton offerButton)
	{				
		PurchaseCatalog catalog = GetStarterPackCatalog (offerDef.id);
		
		if (catalog == null) {
			return null;
		}

		// assume that starter pack catalogs have a single item
		var item = catalog.purchaseItems[0];

		var metaDataDict = JsonReader.Deserialize<Dictionary<string, object>>(item.metaData);
		// The purchase item itself is added to the deserialized item metadata, so readers of
		// purchaseMeta can reach it by that key.
		metaDataDict[PurchaseItem.MetaKey.PURCHASE_ITEM] = item;
		
		var starterPackData = new StarterPackData () {
			offerFlagDefId = offerDef.offerDefId,
			offerType = offerDef.id,
			purchaseItem = item,
			purchaseMeta = metaDataDict,
			button = offerButton
		};
		
		return starterPackData;
	}
	
	private bool IsOfferPurchased (StarterPackData data)
	{
		int starterItemCount = IAPManager.Instance.ItemTxClient.GetItemDefQuantity (data.offerFlagDefId);

		// Counts as purchased when the player owns any of the offer flag item, or when the
		// purchase item reports itself restricted.
		return (starterItemCount > 0) || data.purchaseItem.PurchaseIsRestricted();
	}

	/// <summary>
	/// 
	/// get leanplum duration and if granted reset quest start time. Then compare that with last offered time.
	/// If more time has passed than the duration, it is expired
	/// </summary>
	/// <param name="offerDef">Offer definition.</param>
	/// <param name="offerStartKey">Offer start key.</param>
	/// <param name="data">Data.</param>
	/// <param name="requiredQuest">Required quest.</param>
	/// <param name="serverUtcNow">Server UTC now.</param>
	private bool IsOfferExpired (SimOfferPackDefinition offerDef, string offerStartKey, StarterPackData data, BlackcombQuestDTO requiredQuest, DateTime serverUtcNow)
	{
		double duration = offerDef.duration;
		string leanplumKey = string.Format (LeanplumKey.OFFER_DURATION, offerDef.name);
		string leanplumDurationMins = LeanplumManager.Instance.GetVariable (leanplumKey).valueString;

		double leanplumDuration;
		// Leanplum minutes override the definition's duration only when they parse as a number.
		if (double.TryParse (leanplumDurationMins, out leanplumDuration)) {
			duration = leanplumDuration;
		}
		
		// The start is the stored epoch-seconds value for the key, falling back to the required
		// quest's first success. For example, a start of 10:00 with a duration of 60 expires at
		// 11:00, so a server time of 11:01 counts as expired.
		data.offerStart = BlackcombOnlineManager.Instance.Client.OfferPackClient.GetDateTimeValueFromEpocSec (offerStartKey).GetValueOrDefault(DateTimeEx.FromUnixTime(requiredQuest.firstTimeSuccess.Value));		
		data.durationMin = duration;
		DateTime expirationDate = data.offerStart.AddMinutes (duration);
		
		return ((serverUtcNow > expirationDate));
	}

	private void UpdateLastOfferedTime (string offerStartKey)
	{
		// Records the offer start for this key on the server; ComputeOfferState calls this only
		// when an expired offer retriggers.
		BlackcombOnlineManager.Instance.Client.OfferPackClient.UpdateData(new[] { offerStartKey }).Execute(120f);
	}
}
