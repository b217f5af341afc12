/*
 * Defines the argument types sent with game events; each is an EventArgs subclass whose
 * constructor copies its parameters into fields. Lists and arrays are stored by reference and not
 * copied, so a subscriber sees the same collection the sender holds. Related events share a base
 * class: FragmentEvent carries fragmentDefId, TalismanEvent and CharacterEvent each carry one item
 * DTO, and OnEconomyEvent carries an item, an amount and a source. Their subclasses add nothing
 * and are told apart only by type. Several types carry no data, and the type alone is the signal.
 */
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.match;
using blackcomb.common.services.loot;
using System;
using System.Collections.Generic;
using online.common.services.itemtx;
using TalviNia.Store;

namespace Lornetro.Events
{
	public class OnPurchaseCompleted : EventArgs
	{
		public OnPurchaseCompleted(Transaction t)
		{
			this.t = t;
		}

		public readonly Transaction t;
	}

    /// <summary>
    /// OnWorldSelected, OnWorldFinished and OnWorldUnlocked have the same shape, one
    /// SimWorldDefinition, and differ only by class, so a handler must subscribe to or test for the
    /// exact class it wants.
    /// </summary>
    public class OnWorldSelected : EventArgs
    {
        public OnWorldSelected(SimWorldDefinition worldDef)
        {
            this.worldDef = worldDef;
        }

        public readonly SimWorldDefinition worldDef;
    }

    public class OnWorldFinished : EventArgs
    {
        public OnWorldFinished(SimWorldDefinition worldDef)
        {
            this.worldDef = worldDef;
        }

        public readonly SimWorldDefinition worldDef;
    }

    public class OnWorldUnlocked : EventArgs
    {
        public OnWorldUnlocked(SimWorldDefinition worldDef)
        {
            this.worldDef = worldDef;
        }

        public readonly SimWorldDefinition worldDef;
    }

    /// <summary>
    /// The location events mirror the world events, with a SimLocationDefinition in place of the
    /// world definition.
    /// </summary>
    public class OnLocationSelected : EventArgs
    {
        public OnLocationSelected(SimLocationDefinition locationDef)
        {
            this.locationDef = locationDef;
        }
        public readonly SimLocationDefinition locationDef;
    }

    public class OnLocationFinished : EventArgs
    {
        public OnLocationFinished(SimLocationDefinition locationDef)
        {
            this.locationDef = locationDef;
        }

        public readonly SimLocationDefinition locationDef;
    }

    public class OnLocationUnlocked : EventArgs
    {
        public OnLocationUnlocked(SimLocationDefinition locationDef)
        {
            this.locationDef = locationDef;
        }

        public readonly SimLocationDefinition locationDef;
    }

    public partial class OnQuestSelected : EventArgs
    {
        /// <summary>
        /// Assigns questDef; OnQuestStarted below takes the same definition type, so the two events
        /// differ only by class.
        /// </summary>
        public OnQuestSelected(SimQuestDefinition questDef)
        {
            this.questDef = questDef;
        }
    }

    public partial class OnQuestStarted : EventArgs
    {
        public OnQuestStarted(SimQuestDefinition questDef)
        {
            this.questDef = questDef;
        }
    }

    public partial class OnStorySelected : EventArgs
    {
        public OnStorySelected(SimStoryDefinition storyDef)
        {
            this.storyDef = storyDef;
        }
    }

	public class OnMatchStart : EventArgs
	{
		/// <summary>
		/// Carries questId as its own value alongside the start response; OnMatchEnd carries only
		/// its response.
		/// </summary>
		public OnMatchStart(BlackcombMatchStartResponse resp, int questId)
		{
			this.resp = resp;
			this.questId = questId;
		}

		public readonly BlackcombMatchStartResponse resp;

		public readonly int questId;
	}

	public class OnMatchEnd : EventArgs
	{
		public OnMatchEnd(BlackcombMatchEndResponse resp)
		{
			this.resp = resp;
		}

		public readonly BlackcombMatchEndResponse resp;
	}

	public class OnMatchRevive : EventArgs
	{
		/// <summary>
		/// Stores the transaction output in a field named TxOutput, capitalised unlike the other
		/// fields here, with questId beside it as in OnMatchStart.
		/// </summary>
		public OnMatchRevive(ItemTxResponse.TxOutputDTO txOutput, int questId)
		{
			TxOutput = txOutput;
			this.questId = questId;
		}

		public readonly ItemTxResponse.TxOutputDTO TxOutput;

		public readonly int questId;
	}

	/// <summary>
	/// Each async PVP event wraps one async PVP response type; OnPVPGetOpponents is the only one
	/// that adds a flag.
	/// </summary>
	public class OnPVPMatchStart : EventArgs
	{
		public OnPVPMatchStart(AsyncPVPMatchStartResponse resp)
		{
			this.resp = resp;
		}

		public readonly AsyncPVPMatchStartResponse resp;
	}

	public class OnPVPMatchEnd : EventArgs
	{
		public OnPVPMatchEnd(AsyncPVPMatchEndResponse resp)
		{
			this.resp = resp;
		}

		public readonly AsyncPVPMatchEndResponse resp;
	}

	public class OnPVPGetPlayerData : EventArgs
	{
		public OnPVPGetPlayerData(AsyncPVPGetPlayerDataResponse resp)
		{
			this.resp = resp;
		}

		public readonly AsyncPVPGetPlayerDataResponse resp;
	}

	public class OnPVPGetOpponents : EventArgs
	{
		public OnPVPGetOpponents(AsyncPVPOpponentsResponse resp, bool isRefresh)
		{
			this.resp = resp;
			// isRefresh is decided by the sender; this type only records it and does not derive it
			// from resp.
			this.isRefresh = isRefresh;
		}

		public readonly AsyncPVPOpponentsResponse resp;

		public readonly bool isRefresh;
	}

    public class OnPVPPeriodRewardsDisplayed : EventArgs
    {
        /// <summary>
        /// rewardTier is stored as the int it is given; no range is checked.
        /// </summary>
        public OnPVPPeriodRewardsDisplayed(int rewardTier)
        {
            this.rewardTier = rewardTier;
        }

        public readonly int rewardTier;
    }

	public class OnStoryEnd : EventArgs
	{
		public OnStoryEnd(BlackcombMatchStartAndEndResponse resp)
		{
			this.resp = resp;
		}

		public readonly BlackcombMatchStartAndEndResponse resp;
	}

	/// <summary>
	/// OnWaveEnd, OnGameplayComplete and OnPlayerLevelUp have no fields, so the type alone is the
	/// signal and any instance carries the same information as any other.
	/// </summary>
	public class OnWaveEnd : EventArgs
	{
	}

	public class OnGameplayComplete : EventArgs
	{
	}

	public class OnPlayerLevelUp : EventArgs
	{
	}

	public partial class OnInteractionInvoke : EventArgs
	{
		/// <summary>
		/// Assigns simEvent; OnInteractionResult below has the same constructor shape, so invoke
		/// and result are told apart only by class.
		/// </summary>
		public OnInteractionInvoke(BlackSimEvent simEvent)
		{
			this.simEvent = simEvent;
		}
	}

	public partial class OnInteractionResult : EventArgs
	{
		public OnInteractionResult(BlackSimEvent simEvent)
		{
			this.simEvent = simEvent;
		}
	}

	public class OnTutorialEvent : EventArgs
	{
		/// <summary>
		/// tutorialId is stored unchanged, null or empty included; nothing is validated here.
		/// </summary>
		public OnTutorialEvent(string tutorialId)
		{
			this.tutorialId = tutorialId;
		}

		public readonly string tutorialId;
	}

	public class OnGachaScreenOpened : EventArgs
	{
	}

	public class OnGachaTriggered : EventArgs
	{
		/// <summary>
		/// evaluatorOutput is the caller's own list, so later changes to that list show through
		/// this event.
		/// </summary>
		public OnGachaTriggered(PlayerSoulViewModel playerSoulViewModel, List<LootTableEvaluatorOutput> evaluatorOutput)
		{
			this.playerSoulViewModel = playerSoulViewModel;
			this.evaluatorOutput = evaluatorOutput;
		}

		public readonly PlayerSoulViewModel playerSoulViewModel;

		public readonly List<LootTableEvaluatorOutput> evaluatorOutput;
	}

    public class OnItemPurchased : EventArgs
    {
        public OnItemPurchased(PurchaseItem purchaseItem)
        {
            this.purchaseItem = purchaseItem;
        }

        public readonly PurchaseItem purchaseItem;
    }

    public class OnItemSold : EventArgs
    {
        /// <summary>
        /// Carries the sold item's DTO, whereas OnItemPurchased carries a store PurchaseItem.
        /// </summary>
        public OnItemSold(ItemInstanceDTO item)
        {
            this.item = item;
        }

        public readonly ItemInstanceDTO item;
    }

	public partial class LoadTimeEvent : EventArgs
	{
		/// <summary>
		/// Assigns both type and time; time is a double stored as given, with no unit or range
		/// enforced here.
		/// </summary>
		public LoadTimeEvent(LoadTimeType type, double time)
		{
			this.type = type;
			this.time = time;
		}

		public readonly double time;
	}

	public class FragmentEvent : EventArgs
	{
		/// <summary>
		/// Base for the fragment events; each subclass passes fragmentDefId up through base(...)
		/// and adds its own quantities.
		/// </summary>
		public FragmentEvent(long fragmentDefId)
		{
			this.fragmentDefId = fragmentDefId;
		}

		public readonly long fragmentDefId;
	}

	public class ClaimItemFragmentEvent : FragmentEvent
	{
		/// <summary>
		/// fragmentDefId goes to the base constructor before fromQuantity and claimCost are set
		/// here.
		/// </summary>
		public ClaimItemFragmentEvent(long fragmentDefId, long fromQuantity, long claimCost) : base(fragmentDefId)
		{
			this.fromQuantity = fromQuantity;
			this.claimCost = claimCost;
		}

		public readonly long fromQuantity;

		public readonly long claimCost;
	}

	public class CollectFragmentEvent : FragmentEvent
	{
		/// <summary>
		/// collectionSource is a free-form string; quantity and currentQuantity are separate
		/// inputs, and nothing here derives one from the other.
		/// </summary>
		public CollectFragmentEvent(long fragmentDefId, string collectionSource, long quantity, long currentQuantity) : base(fragmentDefId)
		{
			this.collectionSource = collectionSource;
			this.quantity = quantity;
			this.currentQuantity = currentQuantity;
		}

		public readonly string collectionSource;

		public readonly long quantity;

		public readonly long currentQuantity;
	}

	public class ConvertFragmentEvent : FragmentEvent
	{
		/// <summary>
		/// The caller supplies both fromQuantity and toQuantity; no relation between them is
		/// enforced.
		/// </summary>
		public ConvertFragmentEvent(long fragmentDefId, long fromQuantity, long toQuantity) : base(fragmentDefId)
		{
			this.fromQuantity = fromQuantity;
			this.toQuantity = toQuantity;
		}

		public readonly long fromQuantity;

		public readonly long toQuantity;
	}

	public class OnSacrificeStart : EventArgs
	{
	}

	public class SacrificeEvent : EventArgs
	{
		/// <summary>
		/// characters is the caller's list reference; playerLevel is a long while sacrificeSequence
		/// is an int, the same type as VortexEvent's sequence.
		/// </summary>
		public SacrificeEvent(List<ItemInstanceDTO> characters, long playerLevel, int sacrificeSequence)
		{
			this.characters = characters;
			this.playerLevel = playerLevel;
			this.sacrificeSequence = sacrificeSequence;
		}

		public readonly List<ItemInstanceDTO> characters;

		public readonly long playerLevel;

		public readonly int sacrificeSequence;
	}

	public class VortexEvent : EventArgs
	{
		public VortexEvent(long playerRank, int sacrificeSequence)
		{
			this.playerRank = playerRank;
			this.sacrificeSequence = sacrificeSequence;
		}

		public readonly long playerRank;

		public readonly int sacrificeSequence;
	}

    public class BNWUnlockEvent : EventArgs
    {
        /// <summary>
        /// Arguments are positional in the constructor's order: lifeTimeSpend, starterPurchased,
        /// lStarterPurchased, then the six ints from clearedQuestCount to highestTalismanLevel.
        /// This order differs from both the assignment order and the field order, and swapping two
        /// of the int arguments still compiles.
        /// </summary>
        public BNWUnlockEvent(float lifeTimeSpend, bool starterPurchased, bool lStarterPurchased, int clearedQuestCount, int skullCount, int characterCount, int talismanCount, int highestCharacterLevel, int highestTalismanLevel)
        {
            this.clearedQuestCount = clearedQuestCount;
            this.skullCount = skullCount;
            this.characterCount = characterCount;
            this.talismanCount = talismanCount;
            this.highestCharacterLevel = highestCharacterLevel;
            this.highestTalismanLevel = highestTalismanLevel;
            this.lifeTimeSpend = lifeTimeSpend;
            this.starterPurchased = starterPurchased;
            this.lStarterPurchased = lStarterPurchased;

        }

        public readonly int characterCount;
        public readonly int talismanCount;
        public readonly int clearedQuestCount;
        public readonly int skullCount;
        public readonly int highestCharacterLevel;
        public readonly int highestTalismanLevel;
        public readonly bool starterPurchased;
        public readonly bool lStarterPurchased;
        public readonly float lifeTimeSpend;
    }

	public partial class IntervalRewardClaimEvent : EventArgs
	{
		/// <summary>
		/// secondsUntilNextAvailability is a double stored without checks, so zero or negative
		/// values pass through to subscribers.
		/// </summary>
		public IntervalRewardClaimEvent(IntervalRewardType rewardType, int numberCollected, double secondsUntilNextAvailability)
		{
			this.rewardType = rewardType;
			this.numberCollected = numberCollected;
			this.secondsUntilNextAvailability = secondsUntilNextAvailability;
		}

		public readonly int numberCollected;

		public readonly double secondsUntilNextAvailability;
	}

	public partial class IntervalRewardFirstInteractionEvent : EventArgs
	{
		public IntervalRewardFirstInteractionEvent(IntervalRewardType rewardType)
		{
			this.rewardType = rewardType;
		}
	}

	public partial class EventRewardClaimEvent : EventArgs
	{
		/// <summary>
		/// rewardSeq and daysFromStart are stored as given; this event takes an EventRewardType,
		/// not the IntervalRewardType used by the interval reward events.
		/// </summary>
		public EventRewardClaimEvent(EventRewardType rewardType, int rewardSeq, int daysFromStart)
		{
			this.rewardType = rewardType;
			this.rewardSeq = rewardSeq;
			this.daysFromStart = daysFromStart;
		}

		public readonly int rewardSeq;

		public readonly int daysFromStart;
	}

	public class TalismanEvent : EventArgs
	{
		/// <summary>
		/// Base for the talisman events; the six subclasses below only forward the DTO, so the kind
		/// of event is known solely from the runtime type.
		/// </summary>
		public TalismanEvent(ItemInstanceDTO talismanDTO)
		{
			this.talismanDTO = talismanDTO;
		}

		public readonly ItemInstanceDTO talismanDTO;
	}

	public class TalismanViewedEvent : TalismanEvent
	{
		public TalismanViewedEvent(ItemInstanceDTO talismanDTO) : base(talismanDTO)
		{
		}
	}

	public class TalismanEquippedEvent : TalismanEvent
	{
		public TalismanEquippedEvent(ItemInstanceDTO talismanDTO) : base(talismanDTO)
		{
		}
	}

	public class TalismanSwappedEvent : TalismanEvent
	{
		public TalismanSwappedEvent(ItemInstanceDTO talismanDTO) : base(talismanDTO)
		{
		}
	}

	public class TalismanUnequippedEvent : TalismanEvent
	{
		public TalismanUnequippedEvent(ItemInstanceDTO talismanDTO) : base(talismanDTO)
		{
		}
	}

	public class TalismanEvolvedEvent : TalismanEvent
	{
		public TalismanEvolvedEvent(ItemInstanceDTO talismanDTO) : base(talismanDTO)
		{
		}
	}

	public class TalismanPoweredUpEvent : TalismanEvent
	{
		public TalismanPoweredUpEvent(ItemInstanceDTO talismanDTO) : base(talismanDTO)
		{
		}
	}

	public class CharacterEvent : EventArgs
	{
		/// <summary>
		/// Base for the character events; its three subclasses only forward the DTO to this
		/// constructor.
		/// </summary>
		public CharacterEvent(ItemInstanceDTO characterDTO)
		{
			this.characterDTO = characterDTO;
		}

		public readonly ItemInstanceDTO characterDTO;
	}

	public class CharacterEvolvedEvent : CharacterEvent
	{
		public CharacterEvolvedEvent(ItemInstanceDTO characterDTO) : base(characterDTO)
		{
		}
	}

	public class CharacterPoweredUpEvent : CharacterEvent
	{
		public CharacterPoweredUpEvent(ItemInstanceDTO characterDTO) : base(characterDTO)
		{
		}

		public static void set_policy()
		{
		}
	}

	public class CharacterLevelUpEvent : CharacterEvent
	{
		public CharacterLevelUpEvent(ItemInstanceDTO characterDTO) : base(characterDTO)
		{
		}
	}

	public class OnEconomyEvent : EventArgs
	{
		/// <summary>
		/// Base for the currency spend events; the gold, stamina and premium subclasses pass all
		/// three values through unchanged, and currencySpendAmount is an int with no sign check.
		/// </summary>
		public OnEconomyEvent(ItemInstanceDTO item, int currencySpendAmount, string source)
		{
			this.item = item;
			this.currencySpendAmount = currencySpendAmount;
			this.source = source;
		}

		public readonly ItemInstanceDTO item;

		public readonly int currencySpendAmount;

		public readonly string source;
	}

	public class OnGoldSpentEvent : OnEconomyEvent
	{
		public OnGoldSpentEvent(ItemInstanceDTO item, int currencySpendAmount, string source) : base(item, currencySpendAmount, source)
		{
		}
	}

	public class OnStaminaSpentEvent : OnEconomyEvent
	{
		public OnStaminaSpentEvent(ItemInstanceDTO item, int currencySpendAmount, string source) : base(item, currencySpendAmount, source)
		{
		}
	}

	public class OnPremiumSpentEvent : OnEconomyEvent
	{
		public OnPremiumSpentEvent(ItemInstanceDTO item, int currencySpendAmount, string source) : base(item, currencySpendAmount, source)
		{
		}
	}

	public class OnCharacterSlotAdded : EventArgs
	{
		/// <summary>
		/// slotLimit records the limit passed in; OnTalismanSlotAdded has the same shape for
		/// talisman slots.
		/// </summary>
		public OnCharacterSlotAdded(int slotLimit)
		{
			this.slotLimit = slotLimit;
		}

		public readonly int slotLimit;
	}

	public class OnTalismanSlotAdded : EventArgs
	{
		public OnTalismanSlotAdded(int slotLimit)
		{
			this.slotLimit = slotLimit;
		}

		public readonly int slotLimit;
	}

	public class OnRedeemCodeSuccess : EventArgs
	{
		/// <summary>
		/// Stores the source label and the redeemed code string as they are given.
		/// </summary>
		public OnRedeemCodeSuccess(string source, string redeemCode)
		{
			this.source = source;
			this.redeemCode = redeemCode;
		}

		public readonly string source;

		public readonly string redeemCode;
	}

	public class OnDailyReward : EventArgs
	{
		/// <summary>
		/// txOutputs is the caller's array reference, so later changes to its elements are visible
		/// to subscribers; consecutiveDays is stored without checks.
		/// </summary>
		public OnDailyReward(int consecutiveDays, ItemTxResponse.TxOutputDTO[] txOutputs)
		{
			this.consecutiveDays = consecutiveDays;
			this.txOutputs = txOutputs;
		}

		public readonly int consecutiveDays;

		public readonly ItemTxResponse.TxOutputDTO[] txOutputs;
	}

	public partial class OnSocialEvent : EventArgs
	{
		/// <summary>
		/// Assigns the SocialEventType, the only value this constructor sets.
		/// </summary>
		public OnSocialEvent(SocialEventType type)
		{
			this.type = type;
		}
	}

	public class OnScreenViewedEvent : EventArgs
	{
		/// <summary>
		/// screen is a plain string, stored unchanged.
		/// </summary>
		public OnScreenViewedEvent(string screen)
		{
			this.screen = screen;
		}

		public readonly string screen;
	}

	/// <summary>
	/// Has no fields; the type alone signals the request.
	/// </summary>
	public class OnNewsRequestedEvent : EventArgs
	{
	}
}
