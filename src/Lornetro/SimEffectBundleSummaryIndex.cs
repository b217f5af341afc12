/*
 * Precomputes, from the sim tunable data, which buff and debuff statuses each effect applies and
 * whether it is a DOT. It also records which status-effect ids each ability bundles. Load must run
 * before any lookup; unknown ids yield empty results or false.
 */
using System.Collections.Generic;
using System.Linq;
using GARLETOR;

namespace Lornetro
{
    public class EffectBundleSummary
    {
        public readonly IList<string> Buffs = new List<string>();
        public readonly IList<string> Debuffs = new List<string>();
        public bool IsDOT { get; set; }
    }

    public class EffectBundleSummaryIndex
    {
        /// <summary>
        /// The constructor arguments only set initial dictionary capacity; the dictionaries grow
        /// beyond it as needed.
        /// </summary>
        private readonly IDictionary<long, EffectBundleSummary> SummaryIndex = new Dictionary<long, EffectBundleSummary>(420);
        private readonly IDictionary<long, IList<int>> EffectIdsByAbilityId = new Dictionary<long, IList<int>>(600);

        public void Load(SimDataManager simDataManager)
        {   
            var effects = simDataManager.GetAllTunableObjectsOfType(SimDataTypes.Effects, SimDataGroups.Sim);
            var abilities = simDataManager.GetAllTunableObjectsOfType(SimDataTypes.Actions, SimDataGroups.Sim);

            LoadEffectBundlesFromEffects(effects);
            LoadEffectBundlesFromAbilities(abilities);
        }

        private void LoadEffectBundlesFromAbilities(Dictionary<int, SimTunableObject> abilities)
        {
            foreach (var ability in abilities.Values)
            {
                // Abilities that are not bundle owners, or have no bundles, get no entry, so
                // lookups for them return an empty list.
                var summarizable = ability as IEffectBundleOwner;
                if (summarizable == null || summarizable.EffectBundles == null)
                    continue;

                EffectIdsByAbilityId[ability.id] = summarizable.EffectBundles.Select(x => x.statusEffectId).ToList();
            }
        }

        private void LoadEffectBundlesFromEffects(Dictionary<int, SimTunableObject> effects)
        {
            foreach (var simTunableObject in effects.Values)
            {
                // The hard cast throws if any object in the effects group is not a
                // SimEffectBehaviour.
                var effect = (SimEffectBehaviour) simTunableObject;
                var summary = new EffectBundleSummary();
                SummaryIndex[effect.id] = summary;
                summary.IsDOT = effect.isDOT;

                var summarizableEffect = effect as IEffectBundleOwner;
                // A bundle owner's summary comes only from its bundled effects. Its own buff or
                // debuff type is then not checked, because of the continue.
                if (summarizableEffect != null && summarizableEffect.EffectBundles != null)
                {
                    ProcessEffectBundles(summarizableEffect.EffectBundles, effects, summary);
                    continue;
                }

                var debuffStatusEffect = effect as SimApplyStatusDebuffBehaviour;
                if (debuffStatusEffect != null)
                {
                    summary.Debuffs.Add(debuffStatusEffect.debuffStatus);
                    continue;
                }

                var buffStatusEffect = effect as SimApplyStatusBuffBehaviour;
                if (buffStatusEffect != null) 
                    summary.Buffs.Add(buffStatusEffect.buffStatus);
            }
        }

        private void ProcessEffectBundles(IList<SimEffectBundle> effectBundles, Dictionary<int, SimTunableObject> effects, EffectBundleSummary summary)
        {
            if (effectBundles == null)
                return;

            foreach (var status in effectBundles)
            {
                SimTunableObject effect;
                // A bundle id missing from effects leaves effect null, so every cast fails and
                // that bundle is skipped. Extended-immunity buffs are counted only here, inside
                // bundles.
                effects.TryGetValue(status.statusEffectId, out effect);
                var buffEffect = effect as SimApplyStatusBuffBehaviour;
                if (buffEffect != null)
                {
                    summary.Buffs.Add(buffEffect.buffStatus);
                    continue;
                }

                var debuffStatusEffect = effect as SimApplyStatusDebuffBehaviour;
                if (debuffStatusEffect != null)
                {
                    summary.Debuffs.Add(debuffStatusEffect.debuffStatus);
                    continue;
                }

                var ei = effect as SimApplyExtendedImmunityBuffBehaviour;
                if (ei != null)
                    summary.Buffs.Add(ei.buffStatus);
            }
        }

        /// <summary>
        /// For a known id, this returns the index's own list rather than a copy.
        /// </summary>
        public IList<string> GetBuffsAppliedByEffect(long id)
        {
            EffectBundleSummary summary;
            if (!SummaryIndex.TryGetValue(id, out summary))
                return new List<string>(0);

            return summary.Buffs;
        }

        public IList<string> GetDebuffsAppliedByEffect(long id)
        {
            EffectBundleSummary summary;
            if (!SummaryIndex.TryGetValue(id, out summary))
                return new List<string>(0);

            return summary.Debuffs;
        }

        public bool IsEffectDOT(long id)
        {
            EffectBundleSummary summary;
            if (!SummaryIndex.TryGetValue(id, out summary))
                return false;

            return summary.IsDOT;
        }

        public IEnumerable<int> GetEffectIdsAppliedByAbility(long id)
        {
            IList<int> idList;
            EffectIdsByAbilityId.TryGetValue(id, out idList);

            // Returns a new empty list when the ability has no entry.
            return idList ?? new List<int>(0);
        }
    }
}
