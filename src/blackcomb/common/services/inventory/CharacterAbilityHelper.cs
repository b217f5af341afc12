/*
 * Builds level figures for each of a character's abilities from its ability definitions and the
 * levels stored in its meta map, then spends level-up tickets on them. The constructor fills an
 * eight-slot levels array by calling CalculateRemaining once per ability index and summing totals
 * as it goes. Levels and the indexer expose only slots that found level data. PowerUp raises
 * random unlocked, unmaxed abilities one level per ticket, writing each new level into the meta
 * map and, if given, a delta map. Update applies such deltas to the counters without touching
 * meta.
 */
namespace blackcomb.common.services.inventory {
    using Lornetro;
    using blackcomb.common.random;
    using common;
    using online.common.services.itemtx;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;

    public sealed partial class CharacterAbilityHelper {
        private SimCharacterDefinition character;

        public CharacterAbilityHelper( SimCharacterDefinition definition, IItemDataProvider itemDataProvider, bool pastAbilitiesUnlocked = true, bool futureAbilitiesUnlocked = true )
                : this( definition, MetaHelper.GetMetaMap( itemDataProvider.Meta ), pastAbilitiesUnlocked, futureAbilitiesUnlocked ) { }

        public CharacterAbilityHelper( SimCharacterDefinition definition, Dictionary<string, string> instanceMeta, bool pastAbilitiesUnlocked = true, bool futureAbilitiesUnlocked = true ) {
            levels = new LevelValues[8];
            character = definition;
            // Past abilities take pastAbilitiesUnlocked and future abilities take
            // futureAbilitiesUnlocked. Present, special and passive indices always count as
            // unlocked.
            CalculateRemaining( SimAbilityIndex.BasicPast, instanceMeta, pastAbilitiesUnlocked );
            CalculateRemaining( SimAbilityIndex.BasicPresent, instanceMeta );
            CalculateRemaining( SimAbilityIndex.BasicFuture, instanceMeta, futureAbilitiesUnlocked );
            CalculateRemaining( SimAbilityIndex.EnergyPast, instanceMeta, pastAbilitiesUnlocked );
            CalculateRemaining( SimAbilityIndex.EnergyPresent, instanceMeta );
            CalculateRemaining( SimAbilityIndex.EnergyFuture, instanceMeta, futureAbilitiesUnlocked );
            CalculateRemaining( SimAbilityIndex.Special, instanceMeta );
            CalculateRemaining( SimAbilityIndex.Passive, instanceMeta );
        }

        /// <summary>
        ///     Total levels remaining for unlocked abilities.
        /// </summary>
        public int TotalLevelsRemaining { get; private set; }

        /// <summary>
        ///     Total unmaxed abilities for unlocked abilities.
        /// </summary>
        public int TotalUnmaxedAbilities { get; private set; }

        /// <summary>
        ///     Total level upgraded. This is computed for all abilities.
        /// </summary>
        public int TotalLevelsUpgraded { get; private set; }

        /// <summary>
        ///     Number of abilities with level data.
        /// </summary>
        public int Count { get; private set; }

        public IEnumerable<LevelValues> Levels {
            get {
                for ( var i = 0; i < levels.Length; i++ ) {
                    // Slots whose ability had no level data keep Flag false and are skipped, so
                    // fewer than eight values may be yielded.
                    if ( !levels[i].Flag ) {
                        continue;
                    }

                    yield return levels[i];
                }
            }
        }

        public LevelValues this[SimAbilityIndex index] {
            get {
                if ( !levels[(int)index].Flag ) {
                    throw new KeyNotFoundException();
                }

                return levels[(int)index];
            }
        }

        #region Methods

        private void CalculateRemaining( SimAbilityIndex index, Dictionary<string, string> instanceMeta, bool unlocked = true ) {
            // Flag is reset first, so a slot with no ability id or no level data stays marked
            // absent but still records its unlocked state.
            levels[(int)index].Flag = false;
            levels[(int)index].Unlocked = unlocked;

            var aid = character.GetAbilityIDForIndex( index );
            if ( aid > 0 ) {
                SimTunableObject abilityLevelObject = null;
                if ( character.DataManager.GetAllTunableObjectsOfType( SimDataTypes.CharacterAbilityLevels )
                              .TryGetValue( aid, out abilityLevelObject ) ) {
                    var key = MetaKeys.GetAbilityMetaKey( index );
                    // Whenever level data exists, the meta map must hold this ability's key, or
                    // the dictionary indexer throws.
                    var current = MetaKeys.GetAbilityLevelValue( instanceMeta[key] );
                    var level = abilityLevelObject as SimAbilityLevelDefinition;
                    // Example: maxLevel 10 and current level 4 give remaining 6. A current level
                    // above the maximum gives 0, not a negative count.
                    var remaining = Math.Max( 0, level.maxLevel - current );
                    levels[(int)index] = new LevelValues {
                                    Index = index,
                                    CurrentLevel = current,
                                    Remaining = remaining,
                                    Flag = true,
                                    AbilityDefinition = level,
                                    Unlocked = unlocked
                            };

                    // Counted for every ability with data, locked or not, with level 1 as the
                    // starting level: current level 4 adds 3.
                    TotalLevelsUpgraded += current - 1;

                    // Only unlocked abilities add to the remaining and unmaxed totals, which
                    // PowerUp uses to decide what can still be raised.
                    if ( unlocked ) {
                        TotalLevelsRemaining += remaining;
                        TotalUnmaxedAbilities += remaining > 0 ? 1 : 0;
                    }

                    Count++;
                }
                else {}
            }
        }

        public void PowerUp( IRandomNumberProvider random, long ticketCount, Dictionary<string, string> meta, Dictionary<SimAbilityIndex, int> deltas = null ) {
            if ( ticketCount > 0 && this.TotalLevelsRemaining > 0 ) {
                // Candidates are stored as slot indices, so abilities that are locked, maxed or
                // without data are never picked.
                var unmaxedAbilities = new List<int>( TotalUnmaxedAbilities );
                for ( var i = 0; i < this.levels.Length; ++i ) {
                    if ( this.levels[i].Flag && this.levels[i].Unlocked && this.levels[i].Remaining > 0 ) {
                        unmaxedAbilities.Add( i );
                    }
                }

                // Each ticket raises exactly one level. With 5 tickets and 3 levels remaining, the
                // loop ends after 3 steps because TotalLevelsRemaining reaches 0, and the 2 unused
                // tickets are not reported back.
                while ( ticketCount > 0 && this.TotalLevelsRemaining > 0 ) {
                    var pick = random.Next( unmaxedAbilities.Count );
                    var pickedLevelIndex = (SimAbilityIndex)unmaxedAbilities[pick];
                    var key = MetaKeys.GetAbilityMetaKey( pickedLevelIndex );
                    var value = MetaKeys.GetAbilityLevelValue( meta[key] );
                    // The caller's meta map is changed in place and holds the new level string.
                    meta[key] = MetaKeys.GetAbilityLevelString( value + 1 );

                    this.levels[(int)pickedLevelIndex].CurrentLevel++;
                    this.levels[(int)pickedLevelIndex].Remaining--;
                    if ( null != deltas ) {
                        if ( deltas.ContainsKey( pickedLevelIndex ) ) {
                            deltas[pickedLevelIndex]++;
                        }
                        else {
                            deltas[pickedLevelIndex] = 1;
                        }
                    }

                    // Cull max-level abilities from pick list now
                    if ( this.levels[(int)pickedLevelIndex].Remaining <= 0 ) {
                        // Max is present in unmaxed abilities (has remaining upgrades)
                        --this.TotalUnmaxedAbilities;
                        // Removing the entry at the picked position keeps the candidate list in
                        // step with TotalUnmaxedAbilities, so a maxed ability cannot be picked
                        // again.
                        unmaxedAbilities.RemoveAt( pick );
                    }

                    --ticketCount;
                    --this.TotalLevelsRemaining;
                    ++this.TotalLevelsUpgraded;
                }
            }
        }

        /// <summary>
        /// Applies level gains recorded elsewhere, such as the deltas PowerUp fills, to the
        /// counters only. The meta map is not changed, and each delta value adds that many levels
        /// to its slot.
        /// </summary>
        public void Update( Dictionary<SimAbilityIndex, int> deltas ) {
            foreach ( var delta in deltas ) {
                var index = (int)delta.Key;
                var amount = delta.Value;
                TotalLevelsRemaining -= amount;
                levels[index].CurrentLevel += amount;
                levels[index].Remaining -= amount;
                // A delta larger than the levels left throws InvalidOperationException after that
                // entry's counters have already been adjusted.
                if ( levels[index].Remaining < 0 ) {
                    throw new InvalidOperationException( string.Format( 8053.asDecStr(), delta.Key ) );
                }

                if ( levels[index].Remaining == 0 ) {
                    --TotalUnmaxedAbilities;
                }
            }
        }

        #endregion
    }
}
