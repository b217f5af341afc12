/*
 * Counts simulation statistics in a dictionary keyed by each SimStatType's name. All values below
 * SimStatType.MAX are seeded with 0, so any of them can be read or changed without a missing-key
 * check. Looking up MAX or an unknown string throws KeyNotFoundException.
 */
using System.Collections.Generic;

public partial class StatsManager
{

    protected Dictionary<string, int> stats;

    public StatsManager()
    {
        stats = new Dictionary<string, int>();
        for (int i = 0; i < (int)SimStatType.MAX; ++i)
        {
            stats.Add(((SimStatType)i).ToString(), 0);
        }
    }

    public override string ToString()
    {
        string result = string.Empty;

        foreach (KeyValuePair<string, int> pair in stats)
        {
            // Each pair is followed by ", ", so stats A=3 and B=0 give "A: 3, B: 0, " with a
            // trailing separator.
            result += pair.Key + ": " + pair.Value + ", ";
        }

        return result;
    }

    public void IncrementStat(SimStatType statType)
    {
        string realStatType = statType.ToString();

        stats[realStatType]++;
    }

    public void DecrementStat(SimStatType statType)
    {
        string realStatType = statType.ToString();

        stats[realStatType]--;
    }

    public void SetStat(SimStatType statType, int value)
    {
        string realStatType = statType.ToString();

        stats[realStatType] = value;
    }

    public int GetStat(SimStatType statType)
    {
        string realStatType = statType.ToString();

        return stats[realStatType];
    }

    public int GetStat(string statString)
    {
        return stats[statString];
    }
}
