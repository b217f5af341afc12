/*
 * Plain data holders that carry a match from start to finish: what is known when a match starts,
 * what is reported when it ends, and the star rewards and items that come out of it. A comparer
 * orders the star reward results. None of the classes validates its fields.
 */
using System;
using System.Collections.Generic;
using online.common.services;
using blackcomb;
using Lornetro;
using online.common.services.itemtx;

namespace blackcomb.client.services.match
{
    public class MatchEndParameters
    {
        public string userId = null;
        public long matchId = 0;
        public online.common.services.matches.MatchOutcome matchOutcome;
        public byte[] commandLogData = null;
        public ulong hash = 0;
        public int frameCount = 0;
        public SimBattleReport battleReport;
        public Stat[] stats;
        public int[] completedTutorialIds = null;
		public string[] trooperUserIds=null;
		public Dictionary<string,string> usedSkills=null;
		public int scenarioQuestId;
		public bool allSurvive;
		
    }

    public class MatchStartInfo
    {
        public SimQuestDefinition quest;
        public bool startQuestCleared;
        public Dictionary<long, int> startCharacterXps = new Dictionary<long, int>();
        public SimModifierHelper activeModifiers;
        public bool completedQuestStar1;
        public bool completedQuestStar2;
        public bool completedQuestStar3;
    }

    public class StarRewardResult
    {
        public int Index;
        public StarRewardState State;
        public int Value;
    }

    public class StarRewardResultSorter : IComparer<StarRewardResult>
    {
        /// <summary>
        /// Single shared instance; the private constructor makes it the only way to get this
        /// comparer, which holds no state.
        /// </summary>
        public static readonly StarRewardResultSorter Instance = new StarRewardResultSorter();

        private StarRewardResultSorter() { }

        /// <summary>
        /// Orders by Value alone, highest first, by negating the ascending comparison; State is
        /// never consulted. Example: Values 1, 3, 2 sort to 3, 2, 1, and equal Values compare as 0.
        /// </summary>
        public int Compare(StarRewardResult x, StarRewardResult y)
        {
            int xState = x.Value;
            int yState = y.Value;

            return -xState.CompareTo(yState);
        }
    }

    public class MatchEndInfo
    {
        public List<StarRewardResult> StarRewards = new List<StarRewardResult>();
        public List<ItemInstanceDTO> talismansGained { get; set; }
    }
}
