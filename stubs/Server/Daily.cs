// Stand-in for the game's server: the daily rewards. Their calendar is the server's own table (Catalog.DailyRewards):
// the game's data defines none, and the client reads the calendar from the daily rewards answer (its days, each day's
// reward as an item transaction). The first login of a local day collects that day's reward once the player has done
// the mandatory tutorials: at the start, or by the daily rewards call the client makes when they end.
using System;
using blackcomb.common.services.challenges;
using blackcomb.common.services.players;
using online.common.services.dailyrewards;
using online.common.services.itemtx;

namespace StandInServer
{
	public partial class GameServer
	{
		// The daily rewards' answer to a login at that local time: the day's reward where it is the day's first login of
		// a player who may collect; a missed day starts the streak again, and a finished calendar starts over.
		private StartDailyRewardsResponse CollectDailyReward(DateTime loginLocalTime)
		{
			DateTime today = loginLocalTime.Date;
			int missedDays = Player.LastLoginLocalDay.HasValue ? Math.Max(0, (int)(today - Player.LastLoginLocalDay.Value).TotalDays - 1) : 0;
			bool collect = BlackcombPlayerHelper.AreMandatoryTutorialsCompleted(Player.Progress) && (!Player.LastLoginLocalDay.HasValue || today > Player.LastLoginLocalDay.Value);
			StartDailyRewardsResponse rewards = new StartDailyRewardsResponse { cacheUpdateData = Catalog.DailyRewardCalendar(), txOutputs = new ItemTxResponse.TxOutputDTO[0] };
			if (collect)
			{
				Player.LoginSequence = missedDays > 0 || Player.LoginSequence >= Catalog.DailyRewards.Length ? 1 : Player.LoginSequence + 1;
				Player.LastLoginLocalDay = today;
				long[] reward = Catalog.DailyRewards[Player.LoginSequence - 1];
				rewards.txOutputs = new[] { Player.Grant(reward[0], (int)reward[1]) };
				AdvanceChallenges(ChallengeTypes.COLLECT_DAILY_REWARD);
			}
			rewards.userState = DailyRewardState(collect ? missedDays : 0, collect && missedDays > 0, Player.LastLoginLocalDay);
			return rewards;
		}
	}
}
