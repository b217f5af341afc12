using System.Collections.Generic;
using System;
using Lornetro;
using blackcomb.common.services.asyncpvp;

/// <summary>
/// Pvp model storage: intended to store pvp data to be sent to the Pvp Stats Definitions
/// to be updated and configured for distribution to other objects in a work queue-like manner.
/// </summary>
public partial class PvpStatsDefinition
{
	/// <summary>
	/// PvP stats view.
	/// </summary>
	public partial class PvpStatsViewModel
	{
		public int tier;
		public string tierName;
		public int vp;
		public int rank;
		public float atkWLRatio;
		public float defWLRatio;
		public float atkWins;
		public float atkTotal;
		public float defWins;
		public float defTotal;

		// Highlight On/Off states
		public bool tierHighlight;
		public bool vpHighlight;
		public bool rankHighlight;
		public bool atkWLHighlight;
		public bool defWLHighlight;

		public PvpStatsViewModel(Type t)
		{
			tierHighlight = true;
			vpHighlight = true;
			rankHighlight = true;
			atkWLHighlight = true;
			defWLHighlight = true;

			type = t;
			tier = -1;
			tierName = string.Empty;
			vp = -1;
			rank = -1;
			atkWLRatio = -1.0f;
			defWLRatio = -1f;
		}

		/// <summary>
		/// Configures PvP stats.
		/// </summary>
		/// <param name="tier">Tier.</param>
		/// <param name="vp">VpPVP stats.</param>
		/// <param name="rank">Rank.</param>
		/// <param name="atkWins">Atk wins.</param>
		/// <param name="atkTotal">Atk total.</param>
		/// <param name="defWins">Def wins.</param>
		/// <param name="defTotal">Def total.</param>
		public void ConfigurePvpStats(int tier, int vp, int rank, int atkWins, int atkTotal, int defWins, int defTotal)
		{
			this.tier = tier;
			tierName = GetTierName(tier);
			this.vp = vp;
			this.rank = rank + 1;
			this.atkWins = atkWins;
			this.atkTotal = atkTotal;
			atkWLRatio = CalculateRatio(atkWins, atkTotal);
			this.defWins = defWins;
			this.defTotal = defTotal;
			defWLRatio = CalculateRatio(defWins, defTotal);
		}

		/// <summary>
		/// Get the localized, representative name associated with the <see cref="SimTunableObject"/> ID provided.
		/// </summary>
		/// <param name="id">Identifier.</param>
		private string GetTierName(int id)
		{
			List<SimTunableObject> tierList = new List<SimTunableObject>(GameLoader.DataManager.GetAllTunableObjectsOfType(SimDataTypes.AsyncPVPPeriodRewardData).Values);
			if (id < 0 || id >= tierList.Count)
			{
				return string.Empty;
			}
			AsyncPVPPeriodRewardData tier = tierList[id] as AsyncPVPPeriodRewardData;
			return tier.divisionName;
		}

		/// <summary>
		/// Calculates the Win-Loss Ratio.
		/// </summary>
		/// <param name="numerator">Numerator.</param>
		/// <param name="denominator">Denominator.</param>
		private float CalculateRatio(int numerator, int denominator)
		{
			if (denominator == 0)
			{
				return numerator;
			}
			return (float)numerator / denominator;
		}
	}

	public PvpStatsViewModel[] models;
	private const int _numberOfModels = 4;

	// Only trim "BestCache" score when "LastWeek" data exists
	private bool _thereIsLastWeek;

	public PvpStatsDefinition()
	{
		models = new PvpStatsViewModel[_numberOfModels]	{new PvpStatsViewModel(PvpStatsViewModel.Type.Current),
														 new PvpStatsViewModel(PvpStatsViewModel.Type.LastWeek),
														 new PvpStatsViewModel(PvpStatsViewModel.Type.BestWeek),
														 new PvpStatsViewModel(PvpStatsViewModel.Type.BestCache)};
	}

	public void ConfigurePvpStatsDefModel(PvpStatsViewModel.Type categoryType, AsyncPVPPlayerStatValues statsValues)
	{
		// There is a chance when the player does not have "LastWeek" PvP stats
		// Trim Best Cache on checking mean time
		if (categoryType == PvpStatsViewModel.Type.LastWeek)
		{
			_thereIsLastWeek = true;
		}

		// Packet unpacking
		models[(int)categoryType].ConfigurePvpStats(statsValues.tier, statsValues.points, statsValues.rank, statsValues.attackWin,
													statsValues.attackTotal, statsValues.defenceWin, statsValues.defenceTotal);
	}

    /// <summary>
    /// Sets the best cache model values.
    /// </summary>
	private void SetBestCacheValues()
	{
		for (int i = 0; i < (_numberOfModels - 1); i++)
		{
			if (models[i].tier >= models[(int)PvpStatsViewModel.Type.BestCache].tier || !_thereIsLastWeek)
			{
				models[(int)PvpStatsViewModel.Type.BestCache].tier = models[i].tier;
				models[i].tierHighlight = true;
			}
			else
			{
				models[i].tierHighlight = false;
			}
			if (models[i].vp >= models[(int)PvpStatsViewModel.Type.BestCache].vp || !_thereIsLastWeek)
			{
				models[(int)PvpStatsViewModel.Type.BestCache].vp = models[i].vp;
				models[i].vpHighlight = true;
			}
			else
			{
				models[i].vpHighlight = false;
			}
			if ((models[i].rank > 0 && (models[i].rank <= models[(int)PvpStatsViewModel.Type.BestCache].rank || models[(int)PvpStatsViewModel.Type.BestCache].rank <= 0)) || !_thereIsLastWeek)
			{
				models[(int)PvpStatsViewModel.Type.BestCache].rank = models[i].rank;
				models[i].rankHighlight = true;
			}
			else
			{
				models[i].rankHighlight = false;
			}
			if (models[i].atkWLRatio >= models[(int)PvpStatsViewModel.Type.BestCache].atkWLRatio || !_thereIsLastWeek)
			{
				models[(int)PvpStatsViewModel.Type.BestCache].atkWLRatio = models[i].atkWLRatio;
				models[i].atkWLHighlight = true;
			}
			else
			{
				models[i].atkWLHighlight = false;
			}
			if (models[i].defWLRatio >= models[(int)PvpStatsViewModel.Type.BestCache].defWLRatio || !_thereIsLastWeek)
			{
				models[(int)PvpStatsViewModel.Type.BestCache].defWLRatio = models[i].defWLRatio;
				models[i].defWLHighlight = true;
			}
			else
			{
				models[i].defWLHighlight = false;
			}
		}
	}
}
