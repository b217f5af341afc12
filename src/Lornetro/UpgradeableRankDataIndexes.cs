using System;

namespace Lornetro
{
    /// <summary>
    /// Levels of upgradeable items (characters, talismans) from the growth curve of their tier: the item
    /// passes from level L to L + 1 once its experience reaches xpRanges[L], up to the tier's max level.
    /// </summary>
    public class UpgradeableRankDataIndexes
    {
        public static bool CalculateLevelChange(int[] xpRanges, long maxLevel, long tierLevel, long inLevel, int inXp, int xpAwarded, out long outLevel, out int outXp)
        {
            outLevel = inLevel;
            outXp = inXp;
            long topLevel = Math.Min(maxLevel, xpRanges.Length);
            if (inLevel >= topLevel)
            {
                return false;
            }

            outXp = inXp + xpAwarded;
            while (outLevel < topLevel && outXp >= xpRanges[outLevel])
            {
                ++outLevel;
            }

            if (outLevel == topLevel)
            {
                outXp = Math.Min(outXp, xpRanges[outLevel - 1]);
            }

            return inLevel != outLevel;
        }
    }
}
