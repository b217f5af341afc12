/*
 * Wraps one talisman owned by a player, whether an item in the local player's inventory or a
 * remote player's item described by an IItemDataProvider. It adds inventory state, overflow
 * detection, sorting helpers and upgrade operations on top of TalismanViewModel. Both constructors
 * turn the provider into an ItemDTO and a player type, resolve the talisman definition, and then
 * create the ItemUpgradeModelComponent that most upgrade and evolution members delegate to.
 * ModelChanged reloads the DTO, the provider and both definitions from inventory by item id.
 * ModelUpgrade sends a power-up request for the item through the online client.
 */
using Lornetro;
using Lornetro.UpgradableModel;
using blackcomb.common;
using blackcomb.common.services.inventory;
using blackcomb.common.versioning;
using System;
using System.Collections.Generic;
using online.common.services.itemtx;
public class PlayerTalismanViewModel: TalismanViewModel, IUpgradableModel, IUpgradableModelForComponent, IPlayerItemViewModel
{
	/// <summary>
	/// Built last in each constructor from this view model and the talisman rank data type;
	/// IsMaxLevel, EvolutionPrice, CanEvolve, ModelEvolve and the upgrade-data queries all go
	/// through it.
	/// </summary>
	private ItemUpgradeModelComponent upgradeModelComponent;
	/// <summary>
	/// Cache for IsStackable: null until the first read, after which it holds the inventory answer
	/// for the life of this instance; ModelChanged does not clear it.
	/// </summary>
	private bool? isStackable;
	/// <summary>
	/// For a local item this is the wrapper's own itemInstance; for a remote item it is a new DTO
	/// filled field by field from the provider.
	/// </summary>
	public online.common.services.itemtx.ItemInstanceDTO ItemDTO {
		get;
		set;
	}
	/// <summary>
	/// Uses an as cast, so it returns null when the inherited definition is not a
	/// SimTalismanDefinition.
	/// </summary>
	public SimTalismanDefinition SimDefinition {
		get {
			return simDefinition as SimTalismanDefinition;
		}
	}
	public bool IsStackable {
		get {
			if (!this.isStackable.HasValue) {
				this.isStackable = new bool?(InventoryTools.ItemIsStackable(this.ItemDTO.itemDef_id));
			}
			return this.isStackable.Value;
		}
	}
	/// <summary>
	/// Unlike IsStackable, this is asked of inventory on every read, keyed by the DTO's id.
	/// </summary>
	public bool IsLocked {
		get {
			return InventoryTools.IsLocked(this.ItemDTO.id);
		}
	}
	public bool isLocal {
		get {
			return this.playerType == PlayerType.LocalPlayer;
		}
	}
	public IItemDataProvider ItemDataProvider {
		get;
		set;
	}
	/// <summary>
	/// Read from ItemDataProvider, whereas IsLocked and ModelChanged key off ItemDTO.id.
	/// </summary>
	public long ItemInstanceId {
		get {
			return this.ItemDataProvider.Id;
		}
	}
	public bool IsMaxLevel {
		get {
			return this.upgradeModelComponent.IsMaxLevel(this.SimDefinition);
		}
	}
	public bool IsInOverflow {
		get {
			// Each GetValueOrDefault plus HasValue pair is a null-aware equality test. The result
			// is true when the slot id is null or is none of the seven listed values. For example,
			// slot 101 gives false and slot 500 gives true.
			long? itemSlot_Id = this.ItemDataProvider.ItemSlot_Id;
			return !(itemSlot_Id.GetValueOrDefault() == 1003L && itemSlot_Id.HasValue)
			&& !(itemSlot_Id.GetValueOrDefault() == 101L && itemSlot_Id.HasValue)
			&& !(itemSlot_Id.GetValueOrDefault() == 102L && itemSlot_Id.HasValue)
			&& !(itemSlot_Id.GetValueOrDefault() == 103L && itemSlot_Id.HasValue)
			&& !(itemSlot_Id.GetValueOrDefault() == 104L && itemSlot_Id.HasValue)
			&& !(itemSlot_Id.GetValueOrDefault() == 105L && itemSlot_Id.HasValue)
			&& !(itemSlot_Id.GetValueOrDefault() == 106L && itemSlot_Id.HasValue);
		}
	}
	/// <summary>
	/// Builds a throwaway view model for each side. Because bool.CompareTo orders false before
	/// true, items not in overflow sort first: comparing an overflow item with a non-overflow item
	/// returns 1.
	/// </summary>
	public static int OverflowSorterAsc(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		bool isInOverflow = new PlayerTalismanViewModel(new ItemInstanceWrapper(x.ItemDTO)).IsInOverflow;
		bool isInOverflow2 = new PlayerTalismanViewModel(new ItemInstanceWrapper(y.ItemDTO)).IsInOverflow;
		return isInOverflow.CompareTo(isInOverflow2);
	}
	/// <summary>
	/// Each comparison constructs two temporary view models, and each of those does a definition
	/// table lookup by ItemDef_Id. The pair is then ordered by set effect id, ascending.
	/// </summary>
	public static int SetEffectSorter(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		PlayerTalismanViewModel playerTalismanViewModel = new PlayerTalismanViewModel(new ItemInstanceWrapper(x.ItemDTO));
		PlayerTalismanViewModel playerTalismanViewModel2 = new PlayerTalismanViewModel(new ItemInstanceWrapper(y.ItemDTO));
		int setEffectId = playerTalismanViewModel.SetEffectId;
		int setEffectId2 = playerTalismanViewModel2.SetEffectId;
		return setEffectId.CompareTo(setEffectId2);
	}
	/// <summary>
	/// Offers three sorts (type, level and stars) tagged 0, 1 and 3, each paired with the base
	/// class's ascending and descending comparers. The labels come from StopAllConnections calls.
	/// </summary>
	public static SortingParameter<PlayerTalismanViewModel>[] GetSortingParameters()
	{
		SortingParameter<PlayerTalismanViewModel>[] array = new SortingParameter<PlayerTalismanViewModel>[3];
		array[0] = new SortingParameter<PlayerTalismanViewModel>(0, online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟယ༣ᆥሉኍ᜕፟ᡙ᧝ᩕᫌᯇᱵḯὧ₫⅝℣↕≣≢⋑⍥⑩┾✼⠺㌸㒺㘼㜫㠟㤽㨟㬥㰮㴯㸼㼽㠿啁啅੄ि੺८্", 7849), new Func<PlayerTalismanViewModel, PlayerTalismanViewModel, int>(TalismanViewModel.TypeSorterAsc), new Func<PlayerTalismanViewModel, PlayerTalismanViewModel, int>(TalismanViewModel.TypeSorterDesc));
		array[1] = new SortingParameter<PlayerTalismanViewModel>(1, online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟယ༣ᆥሉኍ᜕፟ᡙ᧝ᩕᫌᯇᱵḯὧ₫⅝℣↕≣≢⋑⍱◷┦✀⠮㌤㐮㔰㘸〉㜾㡰㥲㩳㭴㱵㵸㹷㽾╠ले和കػलःଈ", 8177), new Func<PlayerTalismanViewModel, PlayerTalismanViewModel, int>(TalismanViewModel.LevelSorterAsc), new Func<PlayerTalismanViewModel, PlayerTalismanViewModel, int>(TalismanViewModel.LevelSorterDesc));
		array[2] = new SortingParameter<PlayerTalismanViewModel>(3, online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟယ༣ᆥሉኍ᜕፟ᡙ᧝ᩕᫌᯇᱵḯὧ₫⅝℣↕≣≢⋑⍱◷┦✀⠮㌤㐮㔰㘸⌺㜾㠰㤲㨳㬴㰵㴸㸷㼾╠भ和ലخオক", 6785), new Func<PlayerTalismanViewModel, PlayerTalismanViewModel, int>(TalismanViewModel.StarsSorterAsc), new Func<PlayerTalismanViewModel, PlayerTalismanViewModel, int>(TalismanViewModel.StarsSorterDesc));
		return array;
	}
	/// <summary>
	/// Passes the provider's Level to the base constructor, which looks up the table definition by
	/// id and stores a level-adjusted copy, so SimDefinition reflects the item's level.
	/// </summary>
	public PlayerTalismanViewModel(SimTalismanDefinition simDefinition, IItemDataProvider talismanDataProvider) : base(simDefinition, talismanDataProvider.Level)
	{
		// Local providers are cast to ItemInstanceWrapper to reach the inventory DTO directly.
		if (talismanDataProvider.IsLocal) {
			ItemInstanceWrapper itemInstanceWrapper = talismanDataProvider as ItemInstanceWrapper;
			this.ItemDTO = itemInstanceWrapper.itemInstance;
			this.playerType = PlayerType.LocalPlayer;
		} else {
			this.ItemDTO = new online.common.services.itemtx.ItemInstanceDTO {
				id = talismanDataProvider.Id,
				itemDef_id = talismanDataProvider.ItemDef_Id,
				itemSlotSequence = talismanDataProvider.ItemSlot_Sequence,
				itemSlot_id = talismanDataProvider.ItemSlot_Id,
				level = talismanDataProvider.Level,
				meta = talismanDataProvider.Meta,
				quantity = talismanDataProvider.Quantity
			};
			this.playerType = PlayerType.RemotePlayer;
		}
		this.ItemDataProvider = talismanDataProvider;
		this.upgradeModelComponent = new ItemUpgradeModelComponent(this, SimDataTypes.TalismanRankData);
	}
	/// <summary>
	/// Unlike the other constructor, this one uses the table entry at ItemDef_Id as both
	/// simDefinition and BaseSimDefinition without building a level-adjusted copy, so Level and the
	/// stats read from that entry. The static sorters above build their temporary view models
	/// through this path.
	/// </summary>
	public PlayerTalismanViewModel(IItemDataProvider talismanDataProvider)
	{
		if (talismanDataProvider.IsLocal) {
			ItemInstanceWrapper itemInstanceWrapper = talismanDataProvider as ItemInstanceWrapper;
			this.ItemDTO = itemInstanceWrapper.itemInstance;
			this.playerType = PlayerType.LocalPlayer;
		} else {
			this.ItemDTO = new online.common.services.itemtx.ItemInstanceDTO {
				id = talismanDataProvider.Id,
				itemDef_id = talismanDataProvider.ItemDef_Id,
				itemSlotSequence = talismanDataProvider.ItemSlot_Sequence,
				itemSlot_id = talismanDataProvider.ItemSlot_Id,
				level = talismanDataProvider.Level,
				meta = talismanDataProvider.Meta,
				quantity = talismanDataProvider.Quantity
			};
			this.playerType = PlayerType.RemotePlayer;
		}
		// ItemDef_Id is narrowed to int to index the list of all talisman definitions.
		this.simDefinition = (this.BaseSimDefinition = (GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.Talisman, false)[(int)talismanDataProvider.ItemDef_Id] as SimTalismanDefinition));
		this.ItemDataProvider = talismanDataProvider;
		this.upgradeModelComponent = new ItemUpgradeModelComponent(this, SimDataTypes.TalismanRankData);
	}
	/// <summary>
	/// Produces the definition for a given level from a template, the same template-plus-level
	/// construction the base constructors use.
	/// </summary>
	public SimItemUpgradeableDefinition CreateUpgradedItemDefinition(SimItemUpgradeableDefinition template, int level)
	{
		return new SimTalismanDefinition(template as SimTalismanDefinition, level);
	}
	public UpgradeData GetUpgradeDataForXp(int awardedXp)
	{
		// Hands the component both the current definition and the unleveled base definition.
		return this.upgradeModelComponent.GetUpgradeDataForXp(awardedXp, this.SimDefinition, this.BaseSimDefinition);
	}
	public UpgradeData GetUpgradeDataForDefinition(SimItemDefinition itemDef)
	{
		return this.upgradeModelComponent.GetUpgradeDataForDefinition(itemDef, this.SimDefinition);
	}
	public List<UpgradeStatDetails> GetPowerUpDetails(SimItemDefinition currentItemDef, SimItemDefinition upgradedItemDef)
	{
		// Both inputs are cast with as before their fields are read.
		SimTalismanDefinition simTalismanDefinition = currentItemDef as SimTalismanDefinition;
		SimTalismanDefinition simTalismanDefinition2 = upgradedItemDef as SimTalismanDefinition;
		// Seven rows in order (level, hp, atk, def, ap, mr, sp), each with the current value first
		// and the upgraded value second.
		return new List<UpgradeStatDetails> {
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဍ༨ໄཏ၏ỿΙₒ≕Ⅺ↩∿⍣┧♟⒯┺⡥㑤㕬㙵❿㥝㭵㱶㵹㹷㽾六ฌङ඗㼀发啅ਚयॖड़اஷऒ", 7881), simTalismanDefinition.level, simTalismanDefinition2.level),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟð༣ᆥሉኍ᜕፟ᡫᨽᫌᯇᱵḯὧ₫⅝℣↕≣≢⋑⍵┷✂⣨⧭㓰㗤㛹㟺㣻㧼㫽㯾㳾㷽㻽河啇朕ह䑑िஜਮ୧ஓ", 8949), simTalismanDefinition.hp, simTalismanDefinition2.hp),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆹሲ፬ᘤ᜵᡼ᥦᩴ᭴ᱵḺὸ₰ₛ∰≖⍽┿⌕⓹╭♬⠭⤩⨬㸿啁प和c《ەॺे둰艱튳它ह╩Котकााा", 8191), simTalismanDefinition.atk, simTalismanDefinition2.atk),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆸᎰᒽᗽᛧ᜾ᡱᦳ᥶᩵᭴᱒Ạὴₘₗ∼≖⇷┼◰╨✴⠮⣨⧪㬸啁प始És冄के原ithियदấ༣苦Quisतकरतत", 8919), simTalismanDefinition.def, simTalismanDefinition2.def),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆼሳᗱᘴᜩᠧᥦᩲḽὸ≗┽⓱╿⧮啁प始रऩ☞Quisवात𡐓費體਍ਵ୧ॲ୘ॾஞ᪔", 6221), simTalismanDefinition.ap, simTalismanDefinition2.ap),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆿሺᒽᘵᜩᠰᥨḽὶὲₛ≖╯⢰啁ह职False那余उȶथ黃電沇ளषপক্Ṗ", 8130), simTalismanDefinition.mr, simTalismanDefinition2.mr),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆸሲᒾᙼ᝭ᠮᥥḧὰὣ₦≒╿⣩⫨㓰电龍受俉ਞ鼱ੀ事只㪽七Ҽॿম鼽つ鼻火下啾୨ଈ低", 7362), simTalismanDefinition.sp, simTalismanDefinition2.sp)
		};
	}
	/// <summary>
	/// Order matters. The DTO is fetched again first; its id then finds the provider; the
	/// provider's ItemDef_Id finds the base definition; and the provider's Level builds the new
	/// leveled definition.
	/// </summary>
	public void ModelChanged()
	{
		this.ItemDTO = InventoryTools.GetItemInstanceById(this.ItemDTO.id);
		this.ItemDataProvider = InventoryTools.GetItemDataProviderById(this.ItemDTO.id);
		this.BaseSimDefinition = (GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Talisman, (long)((int)this.ItemDataProvider.ItemDef_Id), false) as SimTalismanDefinition);
		this.simDefinition = new SimTalismanDefinition(this.BaseSimDefinition, this.ItemDataProvider.Level);
	}
	/// <summary>
	/// Sends the item's instance id, its current star level, the materials and the data version
	/// provider. Materials of any type other than ItemReference[] become null through the as cast.
	/// </summary>
	public void ModelUpgrade(object[] materials)
	{
		IDataVersionProvider dataVersionProvider = BlackcombOnlineManager.Instance.DataVersionProvider;
		BlackcombOnlineManager.Instance.Client.InventoryClient.PowerUpTalisman(this.ItemDataProvider.Id, this.SimDefinition.starLevel, materials as ItemTxCommandPowerUp.ItemReference[], dataVersionProvider);
	}
	public bool ModelEvolve()
	{
		return this.upgradeModelComponent.ModelEvolve();
	}
	/// <summary>
	/// Priced from the current definition by the upgrade component.
	/// </summary>
	public int EvolutionPrice {
		get {
			return this.upgradeModelComponent.GetEvolutionPrice(this.SimDefinition);
		}
	}
	public bool CanEvolve()
	{
		return this.upgradeModelComponent.CanEvolve();
	}
}
