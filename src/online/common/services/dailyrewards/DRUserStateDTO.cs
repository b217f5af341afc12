/*
 * A user's progress under one policy: sequence, missed days, broken flag, meta, last local login.
 */
using System;

namespace online.common.services.dailyrewards
{
	public class DRUserStateDTO
	{
		public long policy_id;
		public int loginSequence;
		public int missedDays;
		public bool streakBroken;
		public string meta;
		public DateTime? lastLoginLocalTime;
	}
}
