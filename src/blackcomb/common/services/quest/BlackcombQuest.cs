/*
 * Holds a player's quest progress record with its own binary wire format, the request, response
 * and output shapes used when starting or updating quests, a start token, and the static rules
 * that decide whether a quest may start. Serialize and Deserialize walk the record's fields in one
 * fixed order, so the two must always change together. Validate classifies a quest definition with
 * GetQuestType and hands it to a per-type check. Those checks read the instance's play counters,
 * unlock timestamps and JSON internal state, and write unlock dates, schedule ids and unlock flags
 * into an optional start token that the caller passes in and reads back afterwards.
 */
namespace blackcomb.common.services.quest
{
    using DordaLia;
    using System;
    using System.Collections.Generic;
    using System.IO;

    using online.common;

    /// <summary>
    /// Per-player, per-quest progress record. Its binary layout is fixed by the field order in
    /// Serialize and Deserialize, not by the order the properties are declared in.
    /// </summary>
    public class BlackcombQuestDTO : DordaLia.ICustomSerializer<BlackcombQuestDTO>
    {

        public BlackcombQuestDTO()
        {
            // A freshly built instance reports definition version 1 until Deserialize or a caller
            // overwrites it.
            this.questDefVersion = 1;
        }

        public long id
        {
            get;
            set;
        }

        public int questDefId
        {
            get;
            set;
        }

        public int questDefVersion
        {
            get;
            set;
        }

        public bool objective1Met
        {
            get;
            set;
        }

        public bool objective2Met
        {
            get;
            set;
        }

        public bool objective3Met
        {
            get;
            set;
        }

        /// <summary>
        /// Null and zero are different states here: null is written as a single false flag with no
        /// value and reads back as null, not as 0. IsObjectiveComplete treats a null counter as not
        /// complete under every comparison.
        /// </summary>
        public System.Nullable<Int32> objective1Counter
        {
            get;
            set;
        }

        public System.Nullable<Int32> objective2Counter
        {
            get;
            set;
        }

        public System.Nullable<Int32> objective3Counter
        {
            get;
            set;
        }

        public int successCounter
        {
            get;
            set;
        }

        public int playsCounter
        {
            get;
            set;
        }

        /// <summary>
        /// Compared against the definition's SuccessToLock by HasPlaysLeft and CanUnlockQuest to
        /// decide whether the current unlock window still allows plays.
        /// </summary>
        public int successSinceUnlock
        {
            get;
            set;
        }

        /// <summary>
        /// The timestamps below are Unix times, read through DateTimeEx.FromUnixTime by the
        /// validators. Each one travels on the wire as a presence flag plus an Int64.
        /// </summary>
        public System.Nullable<long> lastTimePlayed
        {
            get;
            set;
        }

        public System.Nullable<long> firstTimePlayed
        {
            get;
            set;
        }

        public System.Nullable<long> firstTimeSuccess
        {
            get;
            set;
        }

        public System.Nullable<long> lastTimeSuccess
        {
            get;
            set;
        }

        /// <summary>
        /// Start of the current unlock window. RequiresUnlock measures the definition's Duration
        /// from it, and ValidateSecretLocation and CanUnlockQuest measure cooldowns from it.
        /// </summary>
        public System.Nullable<long> firstTimeUnlock
        {
            get;
            set;
        }

        public System.Nullable<long> lastTimeUnlock
        {
            get;
            set;
        }

        public System.Nullable<long> firstTimeObj1Reward
        {
            get;
            set;
        }

        public System.Nullable<long> lastTimeObj1Reward
        {
            get;
            set;
        }

        public System.Nullable<long> firstTimeObj2Reward
        {
            get;
            set;
        }

        public System.Nullable<long> lastTimeObj2Reward
        {
            get;
            set;
        }

        public System.Nullable<long> firstTimeObj3Reward
        {
            get;
            set;
        }

        public System.Nullable<long> lastTimeObj3Reward
        {
            get;
            set;
        }

        public System.Nullable<long> firstTimeCompleteReward
        {
            get;
            set;
        }

        public System.Nullable<long> lastTimeCompleteReward
        {
            get;
            set;
        }

        public string meta
        {
            get;
            set;
        }

        /// <summary>
        /// JSON object text whose values are themselves JSON text. GetInternalKey parses it twice
        /// to read keys such as the event schedule id.
        /// </summary>
        public string internalState
        {
            get;
            set;
        }

        public int changeNumber
        {
            get;
            set;
        }

        /// <summary>
        /// Writes every field in a fixed order: the id, the definition fields, the three flags,
        /// three nullable counters, three ints, fourteen nullable timestamps, two optional strings
        /// and finally changeNumber. Any field added here needs a matching read at the same
        /// position in Deserialize, or every later field is misread.
        /// </summary>
        public virtual void Serialize(BinaryWriter s)
        {
            s.Write(this.id);
            s.Write(this.questDefId);
            s.Write(this.questDefVersion);
            s.Write(this.objective1Met);
            s.Write(this.objective2Met);
            s.Write(this.objective3Met);
            // Each nullable is a one-byte bool flag followed by the value only when present. A
            // null counter costs 1 byte and a set one costs 5.
            this.SerializeNullable(this.objective1Counter, s);
            this.SerializeNullable(this.objective2Counter, s);
            this.SerializeNullable(this.objective3Counter, s);
            s.Write(this.successCounter);
            s.Write(this.playsCounter);
            s.Write(this.successSinceUnlock);
            this.SerializeNullable(this.lastTimePlayed, s);
            this.SerializeNullable(this.firstTimePlayed, s);
            this.SerializeNullable(this.firstTimeSuccess, s);
            this.SerializeNullable(this.lastTimeSuccess, s);
            this.SerializeNullable(this.firstTimeUnlock, s);
            this.SerializeNullable(this.lastTimeUnlock, s);
            this.SerializeNullable(this.firstTimeObj1Reward, s);
            this.SerializeNullable(this.lastTimeObj1Reward, s);
            this.SerializeNullable(this.firstTimeObj2Reward, s);
            this.SerializeNullable(this.lastTimeObj2Reward, s);
            this.SerializeNullable(this.firstTimeObj3Reward, s);
            this.SerializeNullable(this.lastTimeObj3Reward, s);
            this.SerializeNullable(this.firstTimeCompleteReward, s);
            this.SerializeNullable(this.lastTimeCompleteReward, s);
            // Strings get a byte marker of 0 or 1 ahead of BinaryWriter's length-prefixed text.
            // The marker is what lets null survive the trip, as distinct from an empty string.
            if (this.meta == null)
            {
                s.Write((byte)0);
            }
            else
            {
                s.Write((byte)1);
                s.Write(this.meta);
            }

            if (this.internalState == null)
            {
                s.Write((byte)0);
            }
            else
            {
                s.Write((byte)1);
                s.Write(this.internalState);
            }

            // Written last, so it is also the last value Deserialize consumes.
            s.Write(this.changeNumber);
        }

        /// <summary>
        /// Separate overloads for int? and long? make each call pick the correct width: 4 bytes for
        /// counters, 8 for timestamps.
        /// </summary>
        public void SerializeNullable(System.Nullable<Int32> v, BinaryWriter s)
        {
            s.Write(v.HasValue);
            if (v.HasValue)
            {
                s.Write(v.Value);
            }
        }

        public void SerializeNullable(System.Nullable<long> v, BinaryWriter s)
        {
            s.Write(v.HasValue);
            if (v.HasValue)
            {
                s.Write(v.Value);
            }
        }

        /// <summary>
        /// Mirror of Serialize: reads the same types in the same order and overwrites every
        /// property, including the version the constructor set. A stream written with a different
        /// field order or width shifts every value that follows.
        /// </summary>
        public virtual void Deserialize(BinaryReader s)
        {
            this.id = s.ReadInt64();
            this.questDefId = s.ReadInt32();
            this.questDefVersion = s.ReadInt32();
            this.objective1Met = s.ReadBoolean();
            this.objective2Met = s.ReadBoolean();
            this.objective3Met = s.ReadBoolean();
            this.objective1Counter = this.DeserializeNullable_int(s);
            this.objective2Counter = this.DeserializeNullable_int(s);
            this.objective3Counter = this.DeserializeNullable_int(s);
            this.successCounter = s.ReadInt32();
            this.playsCounter = s.ReadInt32();
            this.successSinceUnlock = s.ReadInt32();
            this.lastTimePlayed = this.DeserializeNullable_long(s);
            this.firstTimePlayed = this.DeserializeNullable_long(s);
            this.firstTimeSuccess = this.DeserializeNullable_long(s);
            this.lastTimeSuccess = this.DeserializeNullable_long(s);
            this.firstTimeUnlock = this.DeserializeNullable_long(s);
            this.lastTimeUnlock = this.DeserializeNullable_long(s);
            this.firstTimeObj1Reward = this.DeserializeNullable_long(s);
            this.lastTimeObj1Reward = this.DeserializeNullable_long(s);
            this.firstTimeObj2Reward = this.DeserializeNullable_long(s);
            this.lastTimeObj2Reward = this.DeserializeNullable_long(s);
            this.firstTimeObj3Reward = this.DeserializeNullable_long(s);
            this.lastTimeObj3Reward = this.DeserializeNullable_long(s);
            this.firstTimeCompleteReward = this.DeserializeNullable_long(s);
            this.lastTimeCompleteReward = this.DeserializeNullable_long(s);
            // Any nonzero marker byte, not only 1, is taken as "string present".
            if (s.ReadByte() == 0)
            {
                this.meta = null;
            }
            else
            {
                this.meta = s.ReadString();
            }

            if (s.ReadByte() == 0)
            {
                this.internalState = null;
            }
            else
            {
                this.internalState = s.ReadString();
            }

            this.changeNumber = s.ReadInt32();
        }

        /// <summary>
        /// Starts from an empty nullable and assigns only when the flag byte is true. A false flag
        /// consumes just that one byte and yields null.
        /// </summary>
        public System.Nullable<Int32> DeserializeNullable_int(BinaryReader s)
        {
            System.Nullable<Int32> ret;
            ret = new System.Nullable<Int32>();
            if (s.ReadBoolean())
            {
                ret = s.ReadInt32();
            }

            return ret;
        }

        /// <summary>
        /// Same scheme as DeserializeNullable_int but reads an 8-byte value after a true flag.
        /// </summary>
        public System.Nullable<long> DeserializeNullable_long(BinaryReader s)
        {
            System.Nullable<long> ret;
            ret = new System.Nullable<long>();
            if (s.ReadBoolean())
            {
                ret = s.ReadInt64();
            }

            return ret;
        }

        public static void set_productId()
        {
        }
    }

}
namespace blackcomb.common.services.quest
{

    using DordaLia;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Per-quest result of an update: the resulting instance, a status string and whether a reward
    /// was granted.
    /// </summary>
    public class BlackcombQuestUpdateOutputParam
    {

        public BlackcombQuestDTO questInstance
        {
            get;
            set;
        }

        public string status
        {
            get;
            set;
        }

        public bool didGrantReward
        {
            get;
            set;
        }
    }

    public class BlackcombQuestUpdateOutput
    {

        public BlackcombQuestUpdateOutputParam[] questParamsResp
        {
            get;
            set;
        }

        /// <summary>
        /// Returned beside the per-quest results. Its name matches the change counter each quest
        /// record carries.
        /// </summary>
        public int lastCacheChangeNumber
        {
            get;
            set;
        }
    }

}
namespace blackcomb.common.services.quest
{

    using DordaLia;
    using System;
    using System.Collections.Generic;
    using System.IO;

    using online.common;

    /// <summary>
    /// Bound to POST on the given route and marked as requiring authentication by these attributes.
    /// </summary>
    [RhRoute("/blackcombQuestSysStart", "POST")]
    [RhAuthenticated]
    public class StartBlackcombQuestClientRequest
    {

        /// <summary>
        /// String-to-string map sent by the client. The response carries a map of the same shape
        /// back.
        /// </summary>
        public System.Collections.Generic.Dictionary<string, string> cacheHash
        {
            get;
            set;
        }
    }

    public class StartBlackcombQuestClientResponse
    {

        public BlackcombQuestDTO[] questInstances
        {
            get;
            set;
        }

        public System.Collections.Generic.Dictionary<string, string> cacheHash
        {
            get;
            set;
        }

        public bool errorRecovery
        {
            get;
            set;
        }
    }

}
namespace blackcomb.common.services.quest
{
    using online.common.services.itemtx;

    public partial class BlackcombQuestStartOutput
    {
        /// <summary>
        /// One entry per quest start attempt, with the shared update output alongside.
        /// </summary>
        public BlackcombQuestStartOutput.BlackcombQuestStartOutputParam[] parms
        {
            get;
            set;
        }

        public BlackcombQuestUpdateOutput questProgressOutput
        {
            get;
            set;
        }

        /// <summary>
        /// Groups, per quest, the definition id and version, the token the validators filled, an
        /// item transaction result and the update output.
        /// </summary>
        public class BlackcombQuestStartOutputParam
        {
            public int questDefId
            {
                get;
                set;
            }

            public int questDefVersion
            {
                get;
                set;
            }

            public BlackcombQuestStartToken startToken
            {
                get;
                set;
            }

            public ItemTxResponse.TxOutputDTO txOutput
            {
                get;
                set;
            }

            public BlackcombQuestUpdateOutputParam outputParam
            {
                get;
                set;
            }
        }
    }
}
namespace blackcomb.common.services.quest
{

    using DordaLia;
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Scratch object handed to the validators. ValidateEventWorld fills scheduleId and
    /// isNewSchedule, ValidateKeyDungeon fills pendingUnlock and unlocked, and
    /// ValidateSecretLocation fills unlockDate. Fields a given path does not touch keep whatever
    /// the caller set.
    /// </summary>
    public class BlackcombQuestStartToken
    {

        public int questDefId
        {
            get;
            set;
        }

        public int questDefVersion
        {
            get;
            set;
        }

        public string scheduleId
        {
            get;
            set;
        }

        public bool isNewSchedule
        {
            get;
            set;
        }

        public bool pendingUnlock
        {
            get;
            set;
        }

        public bool unlocked
        {
            get;
            set;
        }

        /// <summary>
        /// Unix time computed by ValidateSecretLocation: either today's midnight plus the unlock
        /// offset, or the latest cooldown boundary reached before the current time.
        /// </summary>
        public System.Nullable<long> unlockDate
        {
            get;
            set;
        }
    }
}
namespace blackcomb.common.services.quest
{

    using DordaLia;
    using System;
    using System.Collections.Generic;
    using System.IO;

    using online.common;

    public class UnlockQuestResponse
    {

        public BlackcombQuestUpdateOutput questProgressOutput
        {
            get;
            set;
        }
    }

}
namespace blackcomb.common.services.quest
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    using global::common.x.tinyjson;
    using global::common.x.tinyjson.types;
    using global::common.x.systemex;

    using online.common.services.itemtx;
    using online.common.services.eventschedule;

    using blackcomb.common.services.players;
    using blackcomb.common.services.quest;
    using blackcomb.common.services.inventory;
    using Lornetro;

    public partial class BlackcombQuestValidator
    {
        /// <summary>
        /// Codes accepted by IsObjectiveComplete. Any other string, including GTEQ itself, falls to
        /// the greater-than-or-equal default.
        /// </summary>
        public static class ObjectiveComparisonFunction
        {
            public const string GreaterThanEqual = "GTEQ";
            public const string GreaterThan = "GT";
            public const string LesserThanEqual = "LTEQ";
            public const string LesserThan = "LT";
            public const string Equal = "EQ";
        }

        //--------------------------------------------------------------------------------------------------
        // Quest Validation
        //--------------------------------------------------------------------------------------------------

        private static readonly string SCHEDULE_ID_META_KEY = "$ScheduleId";

        public static bool IsKeyDungeon(IBlackcombQuestDef questDef)
        {
            // A definition counts as a key dungeon whenever it has a non-empty KeyRecipe, whatever
            // its EventType is.
            return !String.IsNullOrEmpty(questDef.KeyRecipe);
        }

        public static bool IsSecretLocation(IBlackcombQuestDef questDef)
        {
            return questDef.EventType == (int)BlackcombQuestDefEventType.SECRET_LOCATION;
        }

        public static bool IsRedirectQuest(IBlackcombQuestDef questDef)
        {
            return questDef.EventType == (int)BlackcombQuestDefEventType.REDIRECT_QUEST;
        }

        public static bool IsEventWorld(IBlackcombQuestDef questDef)
        {
            return questDef.EventType == (int)BlackcombQuestDefEventType.EVENT;
        }

        public static bool IsRegularDungeon(IBlackcombQuestDef questDef)
        {
            return questDef.EventType == (int)BlackcombQuestDefEventType.REGULAR_DUNGEON;
        }

        public static bool IsRegularQuest(IBlackcombQuestDef questDef)
        {
            return questDef.EventType == (int)BlackcombQuestDefEventType.REGULAR;
        }

        public static bool IsStoryQuest(IBlackcombQuestDef questDef)
        {
            // Needs both the STORY event type and a story loot value on the definition viewed as
            // SimStoryDefinition. The loot value is only evaluated when the event type already
            // matches.
            return questDef.EventType == (int)BlackcombQuestDefEventType.STORY && (questDef as SimStoryDefinition).lootValue == (int)QuestLootValue.STORY;
        }

        public static bool IsExpiredQuest(IBlackcombQuestDef questDef)
        {
            return questDef.EventType == (int)BlackcombQuestDefEventType.EXPIRED;
        }

        /// <summary>
        /// Order decides overlaps. EVENT and REGULAR_DUNGEON win over a KeyRecipe, so an event
        /// definition with a recipe is still EventWorld. A recipe then wins over SECRET_LOCATION
        /// and STORY. REDIRECT_QUEST, REGULAR and any unmatched type all fall through to Regular.
        /// </summary>
        public static BlackcombQuestType GetQuestType(IBlackcombQuestDef questDef)
        {
            if (IsEventWorld(questDef))
            {
                return BlackcombQuestType.EventWorld;
            }
            else if (IsRegularDungeon(questDef))
            {
                return BlackcombQuestType.RegularDungeon;
            }
            else if (IsKeyDungeon(questDef))
            {
                return BlackcombQuestType.KeyDungeon;
            }
            else if (IsSecretLocation(questDef))
            {
                return BlackcombQuestType.SecretLocation;
            }
            else if (IsStoryQuest(questDef))
            {
                return BlackcombQuestType.Story;
            }
            else if (IsExpiredQuest(questDef))
            {
                return BlackcombQuestType.Expired;
            }
            else
            {
                return BlackcombQuestType.Regular;
            }
        }

        // Determines whether or not the player has satisfied the requirements to staring a quest (but does not check whether the player can afford it)
        public static BlackcombQuestStartOutput.QuestStartStatus Validate(DateTime nowTime, IBlackcombQuestDef questDef, BlackcombQuestDTO questDTO,
                                                                          EventScheduleDTO matchingActiveSchedule,
                                                                          BlackcombPlayerDTO playerDto = null, BlackcombQuestStartToken questToken = null)
        {
            // Regular, story and regular-dungeon quests start without checks. Expired maps to no
            // case below and ends in FAILED_UNKNOWN_QUEST_TYPE.
            switch (GetQuestType(questDef))
            {
                case BlackcombQuestType.Regular:
                case BlackcombQuestType.Story:
                case BlackcombQuestType.RegularDungeon:
                    return BlackcombQuestStartOutput.QuestStartStatus.SUCCESS;

                case BlackcombQuestType.SecretLocation:
                    return ValidateSecretLocation(nowTime, questDef, questDTO, playerDto, questToken);

                case BlackcombQuestType.EventWorld:
                    return ValidateEventWorld(questDef, questDTO, matchingActiveSchedule, questToken);

                case BlackcombQuestType.KeyDungeon:
                    return ValidateKeyDungeon(nowTime, questDef, questDTO, questToken);

                default:
                    return BlackcombQuestStartOutput.QuestStartStatus.FAILED_UNKNOWN_QUEST_TYPE;
            }
        }

        /// <summary>
        /// Grants a start either when the cooldown measured from the last unlock has passed, or
        /// when plays remain in the current window. It also records in the token which unlock
        /// moment the start belongs to.
        /// </summary>
        public static BlackcombQuestStartOutput.QuestStartStatus ValidateSecretLocation(DateTime nowTime, IBlackcombQuestDef questDef, BlackcombQuestDTO questInstance, 
                                                                                        BlackcombPlayerDTO playerDto = null, BlackcombQuestStartToken questToken = null)
        {
            // if the player is special, they should be able to play this
            // instantly
            if (playerDto != null)
            {
                // The role is read from the player's meta map. Only an exact match with the GM
                // role value takes the early success, and in that case the token is not touched.
                Dictionary<string, string> metaMap = MetaHelper.GetMetaMap(playerDto.meta);
                bool isSpecialPlayer = MetaHelper.ReadMetaValue(metaMap, META_KEY_ROLE, META_KEY_ROLE, false) == META_VALUE_ROLE_PLAYER_GM;

                if (isSpecialPlayer)
                {
                    return BlackcombQuestStartOutput.QuestStartStatus.SUCCESS;
                }
            }

            bool doesPlayerQualify = false;

            // Never-unlocked quests always qualify, and the unlock date becomes today's UTC
            // midnight plus UnlockOffset hours. For example, a check at 17:30 with an offset of 6
            // yields 06:00 that same day.
            if (questInstance == null || !questInstance.lastTimeUnlock.HasValue)
            {
                // Round out time
                long secretLocationUnlockDate = DateTimeEx.ToUnixTime(new DateTime(nowTime.Year, nowTime.Month, nowTime.Day, 0, 0, 0, DateTimeKind.Utc).AddHours(questDef.UnlockOffset));

                doesPlayerQualify = true;

                if (questToken != null)
                {
                    questToken.unlockDate = secretLocationUnlockDate;
                }
            }
            else
            {
                // The time comes back as a nullable DateTime, which is why every use below goes
                // through .Value.
                DateTime? lastUnlockTime = DateTimeEx.FromUnixTime(questInstance.lastTimeUnlock.Value);

                // If it's the default unlock time of midnight, apply the unlock offset
                if (lastUnlockTime.Value.Hour == 0 && lastUnlockTime.Value.Minute == 0 && lastUnlockTime.Value.Second == 0 && questDef.UnlockOffset > 0)
                {
                    // Only an unlock stamped exactly at 00:00:00 is shifted, so a stored midnight
                    // with offset 6 is treated as 06:00. Any other time is used as stored.
                    lastUnlockTime = lastUnlockTime.Value.AddHours(questDef.UnlockOffset);
                }

                DateTime availableDate = lastUnlockTime.Value + TimeSpan.FromSeconds(questDef.CooldownTime);

                // Strictly later is required, so a check at exactly the available moment does not
                // yet qualify.
                if (availableDate < nowTime)
                {
                    doesPlayerQualify = true;
                }


                if (doesPlayerQualify && questToken != null)
                {
                    // Caps the walk at 1000 cooldown steps, so a very old unlock moves forward at
                    // most 1000 cooldowns.
                    int maxiter = 1000;
                    int iter = 0;

                    // Undo time to the last time it was unlocked
                    while (lastUnlockTime < nowTime && iter < maxiter)
                    {
                        // Example: an unlock at 06:00 with an 86400-second cooldown, checked three
                        // days later at 10:00. The loop stops at 06:00 on day four, the first step
                        // past now, and the subtraction below brings it back to 06:00 on day
                        // three.
                        lastUnlockTime += TimeSpan.FromSeconds(questDef.CooldownTime);
                        iter++;
                    }

                    lastUnlockTime -= TimeSpan.FromSeconds(questDef.CooldownTime);

                    // The token receives the latest cooldown boundary not after the current time,
                    // so repeated starts within one cooldown produce the same unlock date.
                    questToken.unlockDate = DateTimeEx.ToUnixTime(lastUnlockTime.Value);
                }
            }


            if (doesPlayerQualify)
            {
                return BlackcombQuestStartOutput.QuestStartStatus.SUCCESS;
            }
            else if (HasPlaysLeft(questDef, questInstance))
            {
                // Even while the cooldown is running, a start is allowed as long as successes
                // since the last unlock are below SuccessToLock.
                return BlackcombQuestStartOutput.QuestStartStatus.SUCCESS;
            }
            else
            {
                return BlackcombQuestStartOutput.QuestStartStatus.FAILED_LOCKED_COOLDOWN_ACTIVE;
            }
        }

        public static BlackcombQuestStartOutput.QuestStartStatus ValidateEventWorld(IBlackcombQuestDef questDef, BlackcombQuestDTO questInstance, EventScheduleDTO matchingActiveSchedule, BlackcombQuestStartToken questToken = null)
        {
            // Fails unless a matching schedule exists and EventScheduleHelper reports it as
            // currently happening.
            if (matchingActiveSchedule == null || !EventScheduleHelper.IsHappening(matchingActiveSchedule))
            {
                return BlackcombQuestStartOutput.QuestStartStatus.FAILED_SCHEDULE_INVALID_WINDOW;
            }

            bool doesPlayerQualify = false;

            // The id is compared as a string because the internal state stores the schedule id as
            // JSON text.
            string scheduleId = "" + matchingActiveSchedule.id;

            string lastInstanceScheduleId;

            // A missing instance, missing internal state, missing key or different stored id all
            // count as a new schedule. Any of these makes the player qualify and writes the
            // schedule id into the token.
            if (!GetInternalKey(questInstance, SCHEDULE_ID_META_KEY, out lastInstanceScheduleId) || !lastInstanceScheduleId.Equals(scheduleId))
            {
                if (questToken != null)
                {
                    questToken.scheduleId = scheduleId;
                }

                if (questToken != null)
                {
                    questToken.isNewSchedule = true;
                }

                doesPlayerQualify = true;
            }

            // Plays left win first. The token may already have been marked as a new schedule even
            // though success here does not depend on it.
            if (HasPlaysLeft(questDef, questInstance))
            {
                return BlackcombQuestStartOutput.QuestStartStatus.SUCCESS;
            }
            else
            {
                // Plays are used up, so only a schedule different from the stored one lets the
                // player start again.
                return doesPlayerQualify
                    ? BlackcombQuestStartOutput.QuestStartStatus.SUCCESS
                    : BlackcombQuestStartOutput.QuestStartStatus.FAILED_LOCKED_COOLDOWN_ACTIVE;
            }
        }

        public static BlackcombQuestStartOutput.QuestStartStatus ValidateKeyDungeon(DateTime nowTime, IBlackcombQuestDef questDef, BlackcombQuestDTO questInstance, BlackcombQuestStartToken questToken = null)
        {
            // While an unlock is still needed, this never returns SUCCESS. It reports
            // FAILED_PENDING_UNLOCK when the unlock is allowed and cooldown-active when it is not.
            bool pendingUnlock = RequiresUnlock(nowTime, questDef, questInstance);

            if (pendingUnlock)
            {
                // Checked only when an unlock is needed. An instance that is already unlocked
                // skips the cooldown check entirely.
                bool canBeUnlocked = CanUnlockQuest(nowTime, questDef, questInstance);

                if (!canBeUnlocked)
                {
                    return BlackcombQuestStartOutput.QuestStartStatus.FAILED_LOCKED_COOLDOWN_ACTIVE;
                }

                // Both flags are set together, and only when the unlock is allowed, so callers can
                // tell an unlockable quest apart from one still cooling down.
                if (questToken != null)
                {
                    questToken.pendingUnlock = true;
                }

                if (questToken != null)
                {
                    questToken.unlocked = true;
                }
            }

            return pendingUnlock ? BlackcombQuestStartOutput.QuestStartStatus.FAILED_PENDING_UNLOCK : BlackcombQuestStartOutput.QuestStartStatus.SUCCESS;
        }

        public static bool RequiresUnlock(DateTime nowTime, IBlackcombQuestDef questDef, BlackcombQuestDTO questInstance)
        {
            // A quest with no record, or with no unlock time on record, always needs an unlock
            // first.
            if (questInstance == null)
            {
                return true;
            }

            if (!questInstance.lastTimeUnlock.HasValue)
            {
                return true;
            }

            bool hasPlaysLeft = HasPlaysLeft(questDef, questInstance);
            // A negative Duration means the window never expires. With Duration 3600 and an unlock
            // 90 minutes ago, the window is over and an unlock is required again.
            bool hasDurationLeft = questDef.Duration < 0 ||
                                   nowTime - DateTimeEx.FromUnixTime(questInstance.lastTimeUnlock.Value) < TimeSpan.FromSeconds(questDef.Duration);

            // An unlock is needed once either limit runs out: the success count or the time
            // window.
            return !hasPlaysLeft || !hasDurationLeft;
        }

        public static bool HasPlaysLeft(IBlackcombQuestDef questDef, BlackcombQuestDTO questInstance)
        {
            // A null instance or a negative SuccessToLock means unlimited plays.
            if (questInstance == null || questDef.SuccessToLock < 0)
            {
                return true;
            }

            // With SuccessToLock 3, a count of 2 successes still allows a play, while 3 does not.
            return questDef.SuccessToLock > questInstance.successSinceUnlock;
        }

        public static bool IsObjectiveComplete(int objectiveThreshold, int? objectiveCounter, string comparisonFunction)
        {
            // No counter means the objective is not met, whatever the threshold or comparison.
            if (objectiveCounter == null)
            {
                return false;
            }

            switch (comparisonFunction)
            {
                case ObjectiveComparisonFunction.GreaterThan:
                    return (objectiveCounter > objectiveThreshold);
                case ObjectiveComparisonFunction.LesserThanEqual:
                    return (objectiveCounter <= objectiveThreshold);
                case ObjectiveComparisonFunction.LesserThan:
                    return (objectiveCounter < objectiveThreshold);
                case ObjectiveComparisonFunction.Equal:
                    return (objectiveCounter == objectiveThreshold);
                // Unknown codes use greater-than-or-equal. For threshold 5 and counter 5, "GT"
                // gives false but any unrecognised code gives true.
                default:  
                    return (objectiveCounter >= objectiveThreshold);
            }
        }

        public static bool CanUnlockQuest(DateTime nowTime, IBlackcombQuestDef questDef, BlackcombQuestDTO questInstance)
        {
            // A cooldown of zero or less, or no instance at all, allows an unlock at once.
            if (questDef.CooldownTime <= 0 || questInstance == null)
            {
                return true;
            }

            // When successes exactly equal SuccessToLock, the quest locked by being played out, so
            // the cooldown runs from the last play. Otherwise it runs from the end of the duration
            // window.
            bool useLastPlayTime = questDef.SuccessToLock == questInstance.successSinceUnlock;
            // Example: an unlock at time T with Duration 3600 and successes below the limit gives
            // an available date of T plus one hour. With CooldownTime 7200, the quest can be
            // unlocked again from T plus three hours.
            DateTime availableDate = useLastPlayTime ? DateTimeEx.FromUnixTime(questInstance.lastTimePlayed.Value) : (DateTimeEx.FromUnixTime(questInstance.lastTimeUnlock.Value) + TimeSpan.FromSeconds(questDef.Duration));

            if (nowTime < availableDate + TimeSpan.FromSeconds(questDef.CooldownTime))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        //------------------------------------------------------------------------------------------
        // Quest Metadata Helpers
        //------------------------------------------------------------------------------------------


        private static bool GetInternalKey<T>(BlackcombQuestDTO questInstance, string key, out T value)
        {
            if (questInstance != null && questInstance.internalState != null)
            {
                // The first parse reads the whole internal state as a string map. Each value is
                // JSON text of its own.
                Variant variant = JSON.Load(questInstance.internalState);

                if (variant != null)
                {
                    Dictionary<string, string> internalMap = variant.Make<Dictionary<string, string>>();

                    if (internalMap != null)
                    {
                        if (internalMap.ContainsKey(key))
                        {
                            string serializedValueText = internalMap[key];

                            if (serializedValueText != null)
                            {
                                // The second parse turns the stored JSON text into T. A string
                                // value therefore has to be stored as a quoted JSON string.
                                Variant serializedValue = JSON.Load(serializedValueText);

                                if (serializedValue != null)
                                {
                                    value = serializedValue.Make<T>();
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Every missing piece along the way, from a null instance to an unparseable value,
            // ends here with default(T) and false.
            value = default(T);
            return false;
        }
    }

}
