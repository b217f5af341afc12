namespace Lornetro
{
	using System.Collections;
	using System.Collections.Generic;

	public class BattleLineTunableEffectIndex
	{
		private readonly Dictionary<int, List<SimEffectBehaviour>> _cache = new Dictionary<int, List<SimEffectBehaviour>>();

		public void Load(IEnumerable<SimBattleLineEffectTuning> battleLineEffectTunings, IDictionary<int, SimTunableObject> effects)
		{
			// In the following should be safe enough because all Assets should be static globals.
			// We don't want to make copies, because we are only interested in scanning the values
			// on them.
			foreach (var tuning in battleLineEffectTunings)
			{
				((ISimEffectTuningProvider) tuning).Load();
				List<SimEffectBehaviour> entries;
				if (!_cache.TryGetValue(tuning.battleLineId, out entries))
				{
					entries = new List<SimEffectBehaviour>();
					_cache[tuning.battleLineId] = entries;
				}

				SimTunableObject tunableObject;
				effects.TryGetValue(tuning.effectId, out tunableObject );

				SimEffectBehaviour effect = (SimEffectBehaviour) tunableObject;

				// If it is tunable, assign it tuning here.
				if (effect is ITunableEffect)
				{
					var newEffect = (SimEffectBehaviour) effect.Clone();
					((ITunableEffect) newEffect).ApplyTuningData(tuning);
					entries.Add(newEffect);
				}
			}
		}

		public List<SimEffectBehaviour> GetEffectTuningForBattleLine(int battleLineId)
		{
			List<SimEffectBehaviour> result;
			_cache.TryGetValue(battleLineId, out result);
			return result ?? new List<SimEffectBehaviour>(0);
		}
	}
}
