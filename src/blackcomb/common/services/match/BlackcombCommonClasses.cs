/*
 * Defines the request and response data for match start, end, error, revive and player updates,
 * plus player, party, character and inventory data. Most types are property bags whose route and
 * authentication come from attributes, but BlackcombMatchEndRequest also serializes itself to a
 * binary stream: Serialize and Deserialize walk the same fields in the same order, with a presence
 * byte before each nullable string, array and nested object, and an Int32 count before each array.
 * BlackcombPartyDTO compares parties by their six slot values and counts filled slots.
 * BlackcombPlayerHelper checks a comma-separated progress string for the mandatory tutorial.
 */
#pragma warning disable 0109

using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using DordaLia;
using Lornetro;
using blackcomb.common.services.players;
using blackcomb.common.services.loot;
using blackcomb.common.services.missionChallenge;
using blackcomb.common.services.quest;
using blackcomb.common.services.match;
using blackcomb.common.services.tutorial;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.challenges;


namespace blackcomb.common.services.match {

[online.common.RhRoute("/blackcombMatchEnd", "POST")]
[online.common.RhAuthenticated]
public partial class BlackcombMatchEndRequest : DordaLia.ICustomSerializer<BlackcombMatchEndRequest>
{
/// <summary>
/// Only questId gets a non-default start value, -1; every other property keeps its language default
/// (0, false or null) until set.
/// </summary>
public BlackcombMatchEndRequest() {
//Default Values
this.questId = -1;

}

	public long matchId {
		get;
		set;
	}

	public string commandLogString {
		get;
		set;
	}

	public ulong lastFrameHash {
		get;
		set;
	}

	public int frameCount {
		get;
		set;
	}

	public int questId {
		get;
		set;
	}

	public long[] trooperUserIds {
		get;
		set;
	}

	public online.common.services.matches.SubmitMatchReportRequest.PlayerStat[] playerStats {
		get;
		set;
	}

	public Lornetro.SimBattleReport.KilledEnemyReport[] killedEnemies {
		get;
		set;
	}

	public blackcomb.common.services.tutorial.BlackcombTutorialDTO tutorialDTO {
		get;
		set;
	}

	public System.Collections.Generic.Dictionary<string, string> usedSkills {
		get;
		set;
	}

	public int scenarioQuestId {
		get;
		set;
	}

	public bool allSurvive {
		get;
		set;
	}

#region ICustomSerializer implementation

/// <summary>
/// Deserialize reads the fields back in this exact order, so adding, removing or reordering a field
/// has to be done in both methods, or every field after the change is read from the wrong bytes.
/// </summary>
public virtual void Serialize(System.IO.BinaryWriter s)
{
    s.Write(this.matchId);
    // BinaryWriter.Write(string) throws on null, so a presence byte (1 set, 0 null) comes first;
    // the string itself is written length-prefixed.
    if (this.commandLogString != null) {
        s.Write ((byte)1);
        s.Write (this.commandLogString);
    } else {
        s.Write ((byte)0);
    }
    s.Write(this.lastFrameHash);
    s.Write(this.frameCount);
    s.Write(this.questId);
    
    // A non-null array is written as byte 1, an Int32 count, then the elements. For example
    // trooperUserIds {5, 9} gives 1, 2, then two 8-byte longs, 13 bytes in all. An empty array
    // writes 1 and count 0 and reads back as an empty array, not null.
    if (this.trooperUserIds != null) {
        s.Write ((byte)1);
        int _countTrooperUserIds = this.trooperUserIds.Length;
        s.Write (_countTrooperUserIds);
        for (int _iTrooperUserIds = 0; _iTrooperUserIds < _countTrooperUserIds; _iTrooperUserIds++) {
            s.Write(this.trooperUserIds[_iTrooperUserIds]);
        }
    } else {
        s.Write ((byte)0);
    }
    if (this.playerStats != null) {
        s.Write ((byte)1);
        int _countPlayerStats = this.playerStats.Length;
        s.Write (_countPlayerStats);
        for (int _iPlayerStats = 0; _iPlayerStats < _countPlayerStats; _iPlayerStats++) {
            // Each element of an object array carries its own presence byte, so a null entry comes
            // back as null at the same index.
            if (this.playerStats[_iPlayerStats] != null) {
                s.Write ((byte)1);
                ((ICustomSerializer<online.common.services.matches.SubmitMatchReportRequest.PlayerStat>)this.playerStats[_iPlayerStats]).Serialize(s);
            } else {
                s.Write ((byte)0);
            }
        }
    } else {
        s.Write ((byte)0);
    }
    if (this.killedEnemies != null) {
        s.Write ((byte)1);
        int _countKilledEnemies = this.killedEnemies.Length;
        s.Write (_countKilledEnemies);
        for (int _iKilledEnemies = 0; _iKilledEnemies < _countKilledEnemies; _iKilledEnemies++) {
            if (this.killedEnemies[_iKilledEnemies] != null) {
                s.Write ((byte)1);
                ((ICustomSerializer<Lornetro.SimBattleReport.KilledEnemyReport>)this.killedEnemies[_iKilledEnemies]).Serialize(s);
            } else {
                s.Write ((byte)0);
            }
        }
    } else {
        s.Write ((byte)0);
    }
    // matchOutcome goes out as its underlying int between killedEnemies and tutorialDTO;
    // Deserialize casts it back, so the numeric values of that enum must match on both ends.
    s.Write((int)this.matchOutcome);
    
    if (this.tutorialDTO != null) {
        s.Write ((byte)1);
        ((ICustomSerializer<blackcomb.common.services.tutorial.BlackcombTutorialDTO>)this.tutorialDTO).Serialize(s);
    } else {
        s.Write ((byte)0);
    }
    // The dictionary layout is left to CustomSerializerUtils; Deserialize calls the matching
    // helper at the same position, so the two helpers must agree.
    CustomSerializerUtils.SerializeStringStringDictionary (s, this.usedSkills);
    s.Write(this.scenarioQuestId);
    s.Write(this.allSurvive);
}

/// <summary>
/// Mirrors Serialize field for field; if the stream ends early, BinaryReader throws
/// EndOfStreamException and the object is left partly filled.
/// </summary>
public virtual void Deserialize(System.IO.BinaryReader s)
{
    this.matchId = s.ReadInt64();
    // Here any nonzero byte counts as present, while the checks below require exactly 1; Serialize
    // only ever writes 0 or 1, so both readings agree on its output.
    if (s.ReadByte() != (byte)0) {
        this.commandLogString = s.ReadString();
    } else {
        this.commandLogString = null;
    }
    this.lastFrameHash = s.ReadUInt64();
    this.frameCount = s.ReadInt32();
    this.questId = s.ReadInt32();
    
    if (s.ReadByte() == (byte)1) {
        // The count read here sizes the new array directly; 0 gives an empty array.
        int _countTrooperUserIds = s.ReadInt32();
        this.trooperUserIds = new long[_countTrooperUserIds];
        for (int _iTrooperUserIds = 0; _iTrooperUserIds < _countTrooperUserIds; _iTrooperUserIds++) {
            this.trooperUserIds[_iTrooperUserIds] = s.ReadInt64();
        }
    } else {
        this.trooperUserIds = null;
    }
    if (s.ReadByte() == (byte)1) {
        int _countPlayerStats = s.ReadInt32();
        this.playerStats = new online.common.services.matches.SubmitMatchReportRequest.PlayerStat[_countPlayerStats];
        for (int _iPlayerStats = 0; _iPlayerStats < _countPlayerStats; _iPlayerStats++) {
            // Each element is constructed and then filled from the stream only when its flag is 1;
            // otherwise the slot stays null.
            if (s.ReadByte() == (byte)1) {
                this.playerStats[_iPlayerStats] = new online.common.services.matches.SubmitMatchReportRequest.PlayerStat();
                ((ICustomSerializer<online.common.services.matches.SubmitMatchReportRequest.PlayerStat>)this.playerStats[_iPlayerStats]).Deserialize(s);
            } else {
                this.playerStats[_iPlayerStats] = null;
            }
        }
    } else {
        this.playerStats = null;
    }
    if (s.ReadByte() == (byte)1) {
        int _countKilledEnemies = s.ReadInt32();
        this.killedEnemies = new Lornetro.SimBattleReport.KilledEnemyReport[_countKilledEnemies];
        for (int _iKilledEnemies = 0; _iKilledEnemies < _countKilledEnemies; _iKilledEnemies++) {
            if (s.ReadByte() == (byte)1) {
                this.killedEnemies[_iKilledEnemies] = new Lornetro.SimBattleReport.KilledEnemyReport();
                ((ICustomSerializer<Lornetro.SimBattleReport.KilledEnemyReport>)this.killedEnemies[_iKilledEnemies]).Deserialize(s);
            } else {
                this.killedEnemies[_iKilledEnemies] = null;
            }
        }
    } else {
        this.killedEnemies = null;
    }
    // The int is cast straight to MatchOutcome without a range check, so an unknown number becomes
    // an unnamed enum value.
    this.matchOutcome = (online.common.services.matches.MatchOutcome)s.ReadInt32();
    // A fresh instance is created before the flag is read, filled in place when the flag is 1, and
    // dropped for null when it is 0, matching what Serialize wrote.
    this.tutorialDTO = new blackcomb.common.services.tutorial.BlackcombTutorialDTO();
    if (s.ReadByte() == (byte)1) {
        ((ICustomSerializer<blackcomb.common.services.tutorial.BlackcombTutorialDTO>)this.tutorialDTO).Deserialize(s);
    } else {
        this.tutorialDTO = null;
    }
    this.usedSkills = CustomSerializerUtils.DeserializeStringStringDictionary (s);
    this.scenarioQuestId = s.ReadInt32();
    // allSurvive is the last field, a single byte from BinaryWriter.Write(bool).
    this.allSurvive = s.ReadBoolean();
}



#endregion

}

/// <summary>
/// Only lootOutput starts non-null, as an empty LootTableEvaluatorOutput; all other reference
/// properties start null.
/// </summary>
public class BlackcombMatchEndResponse 
{
public BlackcombMatchEndResponse() {
this.lootOutput = new blackcomb.common.services.loot.LootTableEvaluatorOutput();

}

	public string result {
		get;
		set;
	}

	public online.common.services.itemtx.ItemTxResponse rewards {
		get;
		set;
	}

	public SimReplayReport replayReport {
		get;
		set;
	}

	public bool wasReplayed {
		get;
		set;
	}

	public string errorString {
		get;
		set;
	}

	public online.common.services.relation.RelationDTO[] updatedRelations {
		get;
		set;
	}

	public blackcomb.common.services.players.BlackcombPlayerDTO player {
		get;
		set;
	}

	public blackcomb.common.services.loot.LootTableEvaluatorOutput lootOutput {
		get;
		set;
	}

	public blackcomb.common.services.quest.BlackcombQuestUpdateOutput questUpdateResponse {
		get;
		set;
	}

	public blackcomb.common.services.challenges.FetchChallengeResponse challengeResponse {
		get;
		set;
	}

	public long matchId {
		get;
		set;
	}

	public blackcomb.common.services.asyncpvp.AsyncPVPNewHistoryCountResponse asyncPvpNewHistoryCount {
		get;
		set;
	}

	/// <summary>
	/// Values for the result property; they are plain strings, so callers compare by string value.
	/// </summary>
	public static class Result {
		public const string SUCCESS = "SUCCESS";
		public const string FAILURE_REPLAY_ERROR = "FAILURE_REPLAY_ERROR";
		public const string WARNING_REPLAY_NOT_SYNC = "WARNING_REPLAY_NOT_SYNC";
		public const string FAILURE_MATCH_MEMBER_NOT_FOUND = "FAILURE_MATCH_MEMBER_NOT_FOUND";
		public const string FAILURE_MATCH_NOT_FOUND = "FAILURE_MATCH_NOT_FOUND";
		public const string FAILURE_DECODING_PARTY = "FAILURE_DECODING_PARTY";
		public const string FAILURE_ALREADY_REPORTED = "FAILURE_ALREADY_REPORTED";
		public const string FAILURE_LOOT_TABLE = "FAILURE_LOOT_TABLE";
		public const string WARNING_MATCH_DROP = "WARNING_MATCH_DROP";
	}

}

public class SocialPointsDto 
{
public SocialPointsDto() {
}

	public string username {
		get;
		set;
	}

	public string avatar {
		get;
		set;
	}

	public int socialPoints {
		get;
		set;
	}

}

/// <summary>
/// Carries the same first four fields as BlackcombMatchEndRequest but has no custom serializer of
/// its own.
/// </summary>
[online.common.RhRoute("/blackcombMatchError", "POST")]
[online.common.RhAuthenticated]
public class BlackcombMatchErrorRequest 
{
public BlackcombMatchErrorRequest() {
}

	public long matchId {
		get;
		set;
	}

	public string commandLogString {
		get;
		set;
	}

	public ulong lastFrameHash {
		get;
		set;
	}

	public int frameCount {
		get;
		set;
	}

}

public class BlackcombMatchErrorResponse 
{
public BlackcombMatchErrorResponse() {
}

	public string result {
		get;
		set;
	}

	/// <summary>
	/// The error response reuses three of the string values also found in
	/// BlackcombMatchEndResponse.Result.
	/// </summary>
	public static class Result {
		public const string SUCCESS = "SUCCESS";
		public const string FAILURE_MATCH_NOT_FOUND = "FAILURE_MATCH_NOT_FOUND";
		public const string FAILURE_ALREADY_REPORTED = "FAILURE_ALREADY_REPORTED";
	}

}

public class BlackcombMatchStartDto 
{
public BlackcombMatchStartDto() {
}

	public long matchId {
		get;
		set;
	}

}

/// <summary>
/// Sends both parties and the opponent id; the response returns the opponent's party record and a
/// result from its Result class.
/// </summary>
[online.common.RhAuthenticated]
[online.common.RhRoute("/blackcombMultiplayerMatchStart", "POST")]
public class BlackcombMultiplayerMatchStartRequest 
{
public BlackcombMultiplayerMatchStartRequest() {
}

	public blackcomb.common.services.players.BlackcombPartyDTO playerPartyDTO {
		get;
		set;
	}

	public blackcomb.common.services.players.BlackcombPartyDTO opponentPartyDTO {
		get;
		set;
	}

	public long opponentUserId {
		get;
		set;
	}

}

public class BlackcombMultiplayerMatchStartResponse 
{
public BlackcombMultiplayerMatchStartResponse() {
}

	public string result {
		get;
		set;
	}

	public blackcomb.common.services.players.PlayerPartyRecord opponentPartyRecord {
		get;
		set;
	}

	public static class Result {
		public const string SUCCESS = "SUCCESS";
		public const string FAILURE_ITEM_TX_FAIL = "FAILURE_ITEM_TX_FAIL";
		public const string FAILURE_QUEST_NOT_FOUND = "FAILURE_QUEST_NOT_FOUND";
		public const string FAILURE_VERIFY_PARTY = "FAILURE_VERIFY_PARTY";
	}

}

/// <summary>
/// Three public flags, each false until set.
/// </summary>
public class SimReplayReport
{
	public bool isHashSync;
	public bool isWinSync;
	public bool isPartySync;
public SimReplayReport() {
}

	/// <summary>
	/// True only when all three flags are true; for example hash and win in sync but party not
	/// gives false.
	/// </summary>
	public bool IsSync ()
	{
		return isHashSync && isWinSync && isPartySync;
	}

	public override string ToString ()
	{
		// Produces text such as "[isHashSync: True, isWinSync: True, isPartySync: False]".
		return string.Format (@"[isHashSync: {0}, isWinSync: {1}, isPartySync: {2}]", isHashSync, isWinSync, isPartySync);
	}

}

/// <summary>
/// Bundles a start request and an end request so both travel in one call; the response pairs the
/// two replies the same way.
/// </summary>
[online.common.RhRoute("/blackcombMatchStartAndEnd", "POST")]
[online.common.RhAuthenticated]
public class BlackcombMatchStartAndEndRequest 
{
public BlackcombMatchStartAndEndRequest() {
}

	public BlackcombMatchStartRequest startRequest {
		get;
		set;
	}

	public BlackcombMatchEndRequest endRequest {
		get;
		set;
	}

}

public class BlackcombMatchStartAndEndResponse 
{
public BlackcombMatchStartAndEndResponse() {
}

	public BlackcombMatchStartResponse startResponse {
		get;
		set;
	}

	public BlackcombMatchEndResponse endResponse {
		get;
		set;
	}

}

[online.common.RhAuthenticated]
[online.common.RhRoute("/blackcombRevive", "POST")]
public class BlackcombReviveRequest 
{
public BlackcombReviveRequest() {
}

}

public class BlackcombReviveResponse 
{
public BlackcombReviveResponse() {
}

	public string result {
		get;
		set;
	}

	public online.common.services.itemtx.ItemTxResponse.TxOutputDTO txOutput {
		get;
		set;
	}

	public static void set_OnHitEvent () {
	}

	public static class Result {
		public const string Success = "Success";
		public const string Failed_ItemTx = "Failed_ItemTx";
		public const string Failed_App_Upgrade = "Failed_App_Upgrade";
	}

}


}
namespace blackcomb.common.services.missionChallenge {

public class MissionChallengeDto 
{
public MissionChallengeDto() {
}

	public long Id {
		get;
		set;
	}

	public string Challenge {
		get;
		set;
	}

	public string Progress {
		get;
		set;
	}

	public string Rewards {
		get;
		set;
	}

	public int Status {
		get;
		set;
	}

	public static void CreateGesture()
	{
	}

}

/// <summary>
/// Integer status codes 0 to 3 held as constants.
/// </summary>
public class MissionStatus
{
	public const int OPEN = 0;
	public const int COMPLETED = 1;
	public const int REWARDED = 2;
	public const int EXPIRED = 3;
}

}
namespace blackcomb.common.services.players {

public class BlackcombPlayerDTO 
{
public BlackcombPlayerDTO() {
}

	public long level {
		get;
		set;
	}

	public int experience {
		get;
		set;
	}

	public string meta {
		get;
		set;
	}

	public string progress {
		get;
		set;
	}

	/// <summary>
	/// Nullable, so a player with no active quest can carry null instead of a number.
	/// </summary>
	public long? activeQuestId {
		get;
		set;
	}

	public BlackcombPartyDTO partyDTO {
		get;
		set;
	}

	public bool pastAbilitiesUnlocked {
		get;
		set;
	}

	public bool futureAbilitiesUnlocked {
		get;
		set;
	}

	public System.DateTime lastPlayed {
		get;
		set;
	}

	public long repCharacterSequence {
		get;
		set;
	}

	public bool canCollectDailyRewards {
		get;
		set;
	}

	public long timezoneOffset {
		get;
		set;
	}

	public int trooperDeletes {
		get;
		set;
	}

	public string versions {
		get;
		set;
	}

	public System.DateTime newPlayerRewardCollectionTime {
		get;
		set;
	}

	public System.DateTime newPlayerFirstCollection {
		get;
		set;
	}

	public int newPlayerRewardVersion {
		get;
		set;
	}

	public int newPlayerRewardCollectionSeq {
		get;
		set;
	}

	public int newPlayerSelectedReward {
		get;
		set;
	}

	public bool newPlayerRewardsCompleted {
		get;
		set;
	}

}

public class BlackcombPartyDTO 
{
public BlackcombPartyDTO() {
}

/// <summary>
/// Copies all six slot values; a null source throws NullReferenceException.
/// </summary>
public BlackcombPartyDTO( BlackcombPartyDTO source ) {
	this.eddie1SlotSequence = source.eddie1SlotSequence;
	this.eddie2SlotSequence = source.eddie2SlotSequence;
	this.eddie3SlotSequence  = source.eddie3SlotSequence;
	this.ally1SlotSequence = source.ally1SlotSequence;
	this.ally2SlotSequence = source.ally2SlotSequence;
	this.ally3SlotSequence = source.ally3SlotSequence;
}

	public long? eddie1SlotSequence {
		get;
		set;
	}

	public long? eddie2SlotSequence {
		get;
		set;
	}

	public long? eddie3SlotSequence {
		get;
		set;
	}

	public long? ally1SlotSequence {
		get;
		set;
	}

	public long? ally2SlotSequence {
		get;
		set;
	}

	public long? ally3SlotSequence {
		get;
		set;
	}

	#region equality operators

	/// <summary>
	/// Same reference, including two nulls, is equal; exactly one null is unequal; otherwise all
	/// six slots must match, where Nullable&lt;long&gt; equality treats two nulls as equal and null
	/// versus a value as unequal.
	/// </summary>
	public static bool operator == (BlackcombPartyDTO a, BlackcombPartyDTO b) {
		if (ReferenceEquals(a, b))
			return true;
		if (((object)a == null) || ((object)b == null))
			return false;
		
					return  a.eddie1SlotSequence == b.eddie1SlotSequence &&
		a.eddie2SlotSequence == b.eddie2SlotSequence &&
		a.eddie3SlotSequence == b.eddie3SlotSequence &&
		a.ally1SlotSequence == b.ally1SlotSequence &&
		a.ally2SlotSequence == b.ally2SlotSequence &&
		a.ally3SlotSequence == b.ally3SlotSequence;
			
	}

	/// <summary>
	/// The as cast turns a non-party object into null, and since this is not null, the comparison
	/// then gives false.
	/// </summary>
	public override bool Equals (object obj)
	{
		return this == obj as BlackcombPartyDTO;
	}

	public override int GetHashCode ()
	{
		return base.GetHashCode ();
	}

	public static bool operator != (BlackcombPartyDTO a, BlackcombPartyDTO b) {
		// Defined through == so both operators always give opposite answers.
		return !(a == b);
	}

	#endregion
	/// <summary>
	/// Counts the non-null slots, 0 to 6; for example eddie1 and ally2 set with the rest null gives
	/// 2.
	/// </summary>
	public int GetPartySize() {
		int result = 0;
		if( eddie1SlotSequence != null ) result++;
		if( eddie2SlotSequence != null ) result++;
		if( eddie3SlotSequence != null ) result++;
		if( ally1SlotSequence != null ) result++;
		if( ally2SlotSequence != null ) result++;
		if( ally3SlotSequence != null ) result++;
		return result;
	}
}

[online.common.RhAuthenticated]
[online.common.RhRoute("/blackcombPlayerMetaUpdate", "POST")]
public class UpdatePlayerMetaFlagRequest 
{
public UpdatePlayerMetaFlagRequest() {
}

	public bool starterSeen {
		get;
		set;
	}

	public bool lStarterSeen {
		get;
		set;
	}

}

public class UpdatePlayerMetaFlagResponse 
{
public UpdatePlayerMetaFlagResponse() {
}

	public string result {
		get;
		set;
	}

	public BlackcombPlayerDTO updatedPlayer {
		get;
		set;
	}

	/// <summary>
	/// SUCCESS here is "Success", unlike the upper-case "SUCCESS" in the match Result classes, so
	/// string checks must use the right constant.
	/// </summary>
	public class Result
	{
		public const string SUCCESS = "Success";
		public const string FAILURE_PLAYER_UPDATED = "Failed to update blackcombPlayer";
	}

}

public class RentalTrooperDTO 
{
public RentalTrooperDTO() {
}

	public long trooperUserId {
		get;
		set;
	}

	public long trooperInstanceId {
		get;
		set;
	}

}

/// <summary>
/// Pairs one rental trooper reference with its inventory item summaries.
/// </summary>
public class RentalTrooperSummaryWrapper 
{
public RentalTrooperSummaryWrapper() {
}

	public RentalTrooperDTO rentalTrooperDTO {
		get;
		set;
	}

	public System.Collections.Generic.List<InventoryItemSummaryDto> trooperInstanceSummaries {
		get;
		set;
	}

}

public class PlayerPartyRecord 
{
public PlayerPartyRecord() {
}

	public long playerLevel {
		get;
		set;
	}

	public EddieBattleCharacter[] assignedEddies {
		get;
		set;
	}

	public BattleCharacter[] assignedAllies {
		get;
		set;
	}

	public BattleCharacter[] troopers {
		get;
		set;
	}

	/// <summary>
	/// Lists the characterDefId of each non-null eddie and then each non-null ally, each followed
	/// by a space; troopers and playerLevel are left out. Null arrays throw NullReferenceException.
	/// Example: eddies with ids 12 and 34 and one ally 56 give "PlayerPartyRecord\nassignedEddies
	/// 12 34 \nassignedAllies 56 ".
	/// </summary>
	public string Print()
	{
		var stringBuilder = new StringBuilder();
        stringBuilder.Append("PlayerPartyRecord\nassignedEddies ");
		for( int i = 0; i < assignedEddies.Length; i++ )
		{
			if( assignedEddies[i] != null )
			{
				stringBuilder.AppendFormat("{0} ",
				                           assignedEddies[i].characterDefId);
			}
		}

        stringBuilder.Append("\nassignedAllies ");
		for( int i = 0; i < assignedAllies.Length; i++ )
		{
			if( assignedAllies[i] != null )
			{
				stringBuilder.AppendFormat("{0} ",
				                           assignedAllies[i].characterDefId);
			}
	
		}

		return stringBuilder.ToString ();
	}
}

public class TalismanDefInfo 
{
public TalismanDefInfo() {
}

	public long talismanDefId {
		get;
		set;
	}

	public int talismanDefLevel {
		get;
		set;
	}

	public static void CheckLootStack()
	{
	}

}

/// <summary>
/// abilityLevels starts as eight entries, each set to 1, so a new character has every ability at
/// level 1 until overwritten.
/// </summary>
public class BattleCharacter 
{
public BattleCharacter() {
	this.abilityLevels = new int[8];
	for( int i = 0; i < 8; i++ )
	{
		this.abilityLevels[i] = 1;
	}

}

	public bool isLocal {
		get;
		set;
	}

	public long characterDefId {
		get;
		set;
	}

	public long level {
		get;
		set;
	}

	public TalismanDefInfo[] talismanDefInfos {
		get;
		set;
	}

	public long[] costumePartIds {
		get;
		set;
	}

	public int[] abilityLevels {
		get;
		set;
	}

}

/// <summary>
/// The base constructor runs first, so an EddieBattleCharacter also starts with eight ability
/// levels at 1.
/// </summary>
public class EddieBattleCharacter : BattleCharacter
{
public EddieBattleCharacter() {
}

	public bool isPrimary {
		get;
		set;
	}

	public SimTimePeriods timePeriod {
		get;
		set;
	}

}

/// <summary>
/// Every field, quantity and level included, is a string, so callers parse numbers themselves.
/// </summary>
public class InventoryItemSummaryDto 
{
public InventoryItemSummaryDto() {
}

	public string itemInstance_id {
		get;
		set;
	}

	public string itemDef_id {
		get;
		set;
	}

	public string quantity {
		get;
		set;
	}

	public string level {
		get;
		set;
	}

	public string itemSlot_id {
		get;
		set;
	}

	public string itemSlotSequence {
		get;
		set;
	}

	public string meta {
		get;
		set;
	}

}

}
namespace blackcomb.common.services.players {
public class BlackcombPlayerHelper
{
	/// <summary>
	/// Shared, read-only separator array reused by every Split call.
	/// </summary>
	private static readonly char[] separator = new char[] {
		','
	};

	/// <summary>
	/// Splits progress on commas, drops empty entries, then looks for an element exactly equal to
	/// MandatoryTutorialIndex as a string. For example "1,3,,5" becomes {"1","3","5"}; an index of
	/// 3 matches, but 30 would not match "3". A null progress throws NullReferenceException.
	/// </summary>
	public static bool AreMandatoryTutorialsCompleted( string progress )
	{
		var tutorialsCompleted = progress.Split( separator, StringSplitOptions.RemoveEmptyEntries );
		return tutorialsCompleted.Contains (GlobalVars.MandatoryTutorialIndex.ToString ());
	}
}
}
