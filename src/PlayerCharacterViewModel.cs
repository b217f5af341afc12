/*
 * Wraps one owned character instance for the UI. The constructor builds or borrows an
 * ItemInstanceDTO, looks up the base definition by item definition id, and derives simDefinition
 * from the instance's level and the ability levels in the DTO's meta. Lock, stack, overflow and
 * ability states are read from the DTO or the data provider on each access, while level, XP and
 * evolution questions go to an ItemUpgradeModelComponent. ModelChanged reloads the DTO and
 * provider by id and rebuilds both definitions, and ModelUpgrade sends a power-up whose ability
 * gains land in AbilityChanges.
 */
using Lornetro;
using Lornetro.UpgradableModel;
using blackcomb.common;
using blackcomb.common.services.inventory;
using blackcomb.common.versioning;
using System;
using System.Collections.Generic;

// Class: PlayerCharacterViewModel
//
// A character the player (or another player) owns: the character definition
// at the instance's level and ability levels, with what the instance's DTO
// says (lock, slot, ability levels) and the power-up / evolve operations.
//
public class PlayerCharacterViewModel : CharacterViewModel, IUpgradableModel, IUpgradableModelForComponent, IPlayerItemViewModel
{
	/// <summary>
	/// Built once in the constructor over the character rank data and never replaced, not even by
	/// ModelChanged.
	/// </summary>
	private ItemUpgradeModelComponent upgradeModelComponent;
	/// <summary>
	/// Null until IsStackable is first read; the answer is then kept for the object's life.
	/// </summary>
	private bool? isStackable;
	private Dictionary<SimAbilityIndex, int> abilityChanges = new Dictionary<SimAbilityIndex, int>();

	public online.common.services.itemtx.ItemInstanceDTO ItemDTO {
		get;
		set;
	}

	public IItemDataProvider ItemDataProvider {
		get;
		set;
	}

	public PlayerCharacterViewModel(IItemDataProvider characterDataProvider)
	{
		// A local provider is taken to be an ItemInstanceWrapper and its DTO is used as is. For a
		// remote one, a DTO is filled from the provider's fields, so later code reads ItemDTO the
		// same way in both cases.
		if (characterDataProvider.IsLocal) {
			ItemInstanceWrapper itemInstanceWrapper = characterDataProvider as ItemInstanceWrapper;
			this.ItemDTO = itemInstanceWrapper.itemInstance;
			this.playerType = PlayerType.LocalPlayer;
		} else {
			this.ItemDTO = new online.common.services.itemtx.ItemInstanceDTO {
				id = characterDataProvider.Id,
				itemDef_id = characterDataProvider.ItemDef_Id,
				itemSlotSequence = characterDataProvider.ItemSlot_Sequence,
				itemSlot_id = characterDataProvider.ItemSlot_Id,
				level = characterDataProvider.Level,
				meta = characterDataProvider.Meta,
				quantity = characterDataProvider.Quantity
			};
			this.playerType = PlayerType.RemotePlayer;
		}
		this.ItemDataProvider = characterDataProvider;
		// ItemDTO must already be set here, because the ability levels for simDefinition come from
		// its meta.
		this.BaseSimDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, (int)characterDataProvider.ItemDef_Id) as SimCharacterDefinition;
		this.simDefinition = new SimCharacterDefinition(this.BaseSimDefinition, characterDataProvider.Level, CharacterHelper.GetAbilityLevelsFromMeta(this.ItemDTO));
		this.upgradeModelComponent = new ItemUpgradeModelComponent(this, SimDataTypes.CharacterRankData);
	}

	public bool isLocal {
		get {
			return this.playerType == PlayerType.LocalPlayer;
		}
	}

	public long ItemInstanceId {
		get {
			return this.ItemDataProvider.Id;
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

	public bool IsLocked {
		get {
			return CharacterHelper.IsCharacterLocked(this.ItemDTO);
		}
	}

	public bool IsInOverflow {
		get {
			return this.ItemDataProvider.ItemSlot_Id == SlotId.OVERFLOW_SLOT;
		}
	}

	public bool IsMaxLevel {
		get {
			return this.upgradeModelComponent.IsMaxLevel(this.SimDefinition);
		}
	}

	public bool HasSkillShards {
		get {
			return SacrificeHelper.GetSkillShardCount(this.ItemDTO.meta) > 0;
		}
	}

	public int SacrificeValue {
		get {
			return this.SimDefinition.sacrificeValue;
		}
	}

	public int GetAbilityLevel(SimAbilityIndex index)
	{
		int[] levels = CharacterHelper.GetAbilityLevelsFromMeta(this.ItemDTO);
		int i = (int)index;
		// An index outside the meta's ability array counts as level 1; with three stored levels,
		// index 5 gives 1.
		return i >= 0 && i < levels.Length ? levels[i] : 1;
	}

	/// <summary>
	/// A new helper is built on every read, so AbilitiesMaxed and AbilityLevelsRemaining follow the
	/// current base definition and provider.
	/// </summary>
	private CharacterAbilityHelper AbilityHelper {
		get {
			return new CharacterAbilityHelper(this.BaseSimDefinition, this.ItemDataProvider);
		}
	}

	public bool AbilitiesMaxed {
		get {
			return this.AbilityHelper.TotalUnmaxedAbilities == 0;
		}
	}

	public int AbilityLevelsRemaining {
		get {
			return this.AbilityHelper.TotalLevelsRemaining;
		}
	}

	public bool CanPowerUp {
		get {
			// True while either the level or at least one ability can still rise; only a character
			// at max level with all abilities maxed gives false.
			return !this.IsMaxLevel || !this.AbilitiesMaxed;
		}
	}

	// The ability levels the last power-up brought.
	public Dictionary<SimAbilityIndex, int> AbilityChanges {
		get {
			return this.abilityChanges;
		}
	}

	/// <summary>
	/// Counts the character's talismans per set effect and adds an effect each time its count
	/// reaches setNumber, provided the talisman completing the set has a type in talismanTypes; the
	/// count then restarts at 0. With setNumber 2 and three talismans of one effect, the counts run
	/// 1, 2 (added, reset), 1, so there is one set; a fourth talisman completes a second set, but
	/// the effect is still listed once.
	/// </summary>
	public List<SimTalismanSetEffectDefinition> GetActiveTalismanEffects(List<string> talismanTypes)
	{
		List<SimTalismanSetEffectDefinition> activeEffects = new List<SimTalismanSetEffectDefinition>();
		Dictionary<SimTalismanSetEffectDefinition, int> effectQty = new Dictionary<SimTalismanSetEffectDefinition, int>();
		foreach (KeyValuePair<long, online.common.services.itemtx.ItemInstanceDTO> pair in InventoryTools.GetAllTalismansForCharacter(this.ItemDTO)) {
			// Null DTO entries and talismans without a set effect are skipped and count toward no
			// set.
			if (pair.Value == null) {
				continue;
			}
			TalismanViewModel talisman = new PlayerTalismanViewModel(new ItemInstanceWrapper(pair.Value));
			SimTalismanSetEffectDefinition effect = talisman.EffectDefinition;
			if (effect == null) {
				continue;
			}
			int count;
			effectQty.TryGetValue(effect, out count);
			effectQty[effect] = ++count;
			if (count == effect.setNumber) {
				effectQty[effect] = 0;
				if (talismanTypes.Contains(talisman.TalismanType) && !activeEffects.Contains(effect)) {
					activeEffects.Add(effect);
				}
			}
		}
		return activeEffects;
	}

	// Overflowed characters first.
	public static int OverflowSorterAsc(PlayerCharacterViewModel x, PlayerCharacterViewModel y)
	{
		// bool.CompareTo puts false before true, so passing y first puts true values first;
		// RepCharacterDesc uses the same swap.
		return y.IsInOverflow.CompareTo(x.IsInOverflow);
	}

	// The representative character first.
	public static int RepCharacterDesc(PlayerCharacterViewModel x, PlayerCharacterViewModel y)
	{
		return RemoteInventoryTools.IsRepCharacter(y.ItemDataProvider.Meta).CompareTo(RemoteInventoryTools.IsRepCharacter(x.ItemDataProvider.Meta));
	}

	// Unlocked characters first.
	public static int LockedSorter(PlayerCharacterViewModel x, PlayerCharacterViewModel y)
	{
		return x.IsLocked.CompareTo(y.IsLocked);
	}

	public static new SortingParameter<PlayerCharacterViewModel>[] GetSortingParameters()
	{
		// Rewraps each of CharacterViewModel's parameters with the same value, name and sort
		// functions, typed for PlayerCharacterViewModel lists.
		return Array.ConvertAll(CharacterViewModel.GetSortingParameters(), p => new SortingParameter<PlayerCharacterViewModel>(p.sortingValue, p.displayName, p.ascSortFunc, p.descSortFunc));
	}

	public static int AgentSorterDesc(IPlayerItemViewModel x, IPlayerItemViewModel y)
	{
		// Builds a new PlayerCharacterViewModel from each DTO on every comparison, with definition
		// lookups each time, then compares them as CharacterViewModel does.
		return CharacterViewModel.AgentSorterDesc(new PlayerCharacterViewModel(new ItemInstanceWrapper(x.ItemDTO)), new PlayerCharacterViewModel(new ItemInstanceWrapper(y.ItemDTO)));
	}

	public SimItemUpgradeableDefinition CreateUpgradedItemDefinition(SimItemUpgradeableDefinition template, int level)
	{
		// Keeps the instance's current ability levels and changes only the level, so the result
		// shows stats at another level with the same abilities.
		return new SimCharacterDefinition(template as SimCharacterDefinition, level, CharacterHelper.GetAbilityLevelsFromMeta(this.ItemDTO));
	}

	public UpgradeData GetUpgradeDataForXp(int awardedXp)
	{
		return this.upgradeModelComponent.GetUpgradeDataForXp(awardedXp, this.SimDefinition, this.BaseSimDefinition);
	}

	public UpgradeData GetUpgradeDataForDefinition(SimItemDefinition itemDef)
	{
		return this.upgradeModelComponent.GetUpgradeDataForDefinition(itemDef, this.SimDefinition);
	}

	public List<UpgradeStatDetails> GetPowerUpDetails(SimItemDefinition currentItemDef, SimItemDefinition upgradedItemDef)
	{
		SimCharacterDefinition current = currentItemDef as SimCharacterDefinition;
		// A null upgraded definition falls back to the base definition. Each row below pairs one
		// stat's current and upgraded value, in the order level, hp, atk, def, ap, mr, sp.
		SimCharacterDefinition upgraded = (upgradedItemDef ?? this.BaseSimDefinition) as SimCharacterDefinition;
		return new List<UpgradeStatDetails> {
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဍ༨ໄཏ၏ỿΙₒ≕Ⅺ↩∿⍣┧♟⒯┺⡥㑤㕬㙵❿㥝㭵㱶㵹㹷㽾六ฌङ඗㼀发啅ਚयॖड़اஷऒ", 7881), current.level, upgraded.level),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟð༣ᆥሉኍ᜕፟ᡫᨽᫌᯇᱵḯὧ₫⅝℣↕≣≢⋑⍵┷✂⣨⧭㓰㗤㛹㟺㣻㧼㫽㯾㳾㷽㻽河啇朕ह䑑िஜਮ୧ஓ", 8949), current.hp, upgraded.hp),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆹሲ፬ᘤ᜵᡼ᥦᩴ᭴ᱵḺὸ₰ₛ∰≖⍽┿⌕⓹╭♬⠭⤩⨬㸿啁प和c《ەॺे둰艱튳它ह╩Котकााा", 8191), current.atk, upgraded.atk),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆸᎰᒽᗽᛧ᜾ᡱᦳ᥶᩵᭴᱒Ạὴₘₗ∼≖⇷┼◰╨✴⠮⣨⧪㬸啁प始És冄के原ithियदấ༣苦Quisतकरतत", 8919), current.def, upgraded.def),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆼሳᗱᘴᜩᠧᥦᩲḽὸ≗┽⓱╿⧮啁प始रऩ☞Quisवात𡐓費體਍ਵ୧ॲ୘ॾஞ᪔", 6221), current.ap, upgraded.ap),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆿሺᒽᘵᜩᠰᥨḽὶὲₛ≖╯⢰啁ह职False那余उȶथ黃電沇ளषপক্Ṗ", 8130), current.mr, upgraded.mr),
			new UpgradeStatDetails(online.common.services.photon.AuthenticatePhotonClientResponse.StopAllConnections("āăƅǇȉɍˑϕҙ؝ࡡढॕੁ଍ଃൟဣཾ၇ỽᆸሲᒾᙼ᝭ᠮᥥḧὰὣ₦≒╿⣩⫨㓰电龍受俉ਞ鼱ੀ事只㪽七Ҽॿম鼽つ鼻火下啾୨ଈ低", 7362), current.sp, upgraded.sp)
		};
	}

	public void ModelChanged()
	{
		// Both lookups use the stored id, which the reload keeps. The definitions are then rebuilt
		// from the fresh provider level and DTO meta, while playerType and the upgrade component
		// stay as first built.
		this.ItemDTO = InventoryTools.GetItemInstanceById(this.ItemDTO.id);
		this.ItemDataProvider = InventoryTools.GetItemDataProviderById(this.ItemDTO.id);
		this.BaseSimDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, (int)this.ItemDataProvider.ItemDef_Id) as SimCharacterDefinition;
		this.simDefinition = new SimCharacterDefinition(this.BaseSimDefinition, this.ItemDataProvider.Level, CharacterHelper.GetAbilityLevelsFromMeta(this.ItemDTO));
	}

	// Powers the character up; the inventory client fills AbilityChanges with the ability levels it gains.
	public void ModelUpgrade(object[] materials)
	{
		IDataVersionProvider dataVersionProvider = BlackcombOnlineManager.Instance.DataVersionProvider;
		// A fresh dictionary is made for each power-up, so gains from an earlier call are not
		// mixed in; a reference taken earlier from AbilityChanges still holds the old results.
		this.abilityChanges = new Dictionary<SimAbilityIndex, int>();
		// materials is cast with as, so an array of any other type reaches the client as null.
		BlackcombOnlineManager.Instance.Client.InventoryClient.PowerUpCharacter(this.ItemDataProvider.Id, this.SimDefinition.starLevel, materials as online.common.services.itemtx.ItemTxCommandPowerUp.ItemReference[], this.abilityChanges, dataVersionProvider);
	}

	public bool ModelEvolve()
	{
		return this.upgradeModelComponent.ModelEvolve();
	}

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
