/*
 * Types for submitting a match report and reading one back. SubmitMatchReportRequest carries
 * per-player stats and string meta for POST /matches/{matchId}/report, and
 * SubmitMatchReportResponse returns a reportId. GetMatchReportRequest uses that reportId to fetch
 * a MatchReportResponse. PlayerStat writes and reads itself with a binary layout, so Serialize and
 * Deserialize must keep the same field order.
 */
using System;
using System.Collections.Generic;
using DordaLia;

namespace online.common.services.matches
{
	[RhAuthenticated]
	[RhRoute("/matches/{matchId}/report", "POST")]
	public partial class SubmitMatchReportRequest
	{
		public SubmitMatchReportRequest()
		{}

		public string matchId{ get; set; }
		public PlayerStat[] playerStats{ get; set; }
		public Dictionary<string, string> meta{ get; set; }
		public bool doNotCreateLeaderboardEntry{ get; set; }

		public partial class PlayerStat : IMatchParticipantResult, ICustomSerializer<SubmitMatchReportRequest.PlayerStat>
		{
			public PlayerStat()
			{}

			public string userId{ get; set; }
			/// <summary>
			/// long.Parse throws when userId is null or not a decimal integer; "42" gives 42.
			/// </summary>
			public long user_id{ get { return long.Parse(userId); } }
			public Stat[] stats{ get; set; }

			/// <summary>
			/// The layout is outcome as an int, then a presence byte (1 or 0) before userId and
			/// before stats, then the stat count and a presence byte before each Stat. For userId
			/// "7" and stats {a, null} that is outcome, 1, "7", 1, 2, 1, a's bytes, 0.
			/// </summary>
			public virtual void Serialize(System.IO.BinaryWriter s)
			{
				s.Write((int)outcome);
				if(userId == null){
					s.Write((Byte)0);
				}else{
					s.Write((Byte)1);
					s.Write(userId);
				}
				if(this.stats == null){
					s.Write((Byte)0);
				}else{
					s.Write((Byte)1);

					{
						int l = this.stats.Length;
						s.Write(l);
						for (int i = 0; i < l; i++) {
							if(this.stats[i] == null){
								s.Write((Byte)0);
							}else{
								s.Write((Byte)1);
								this.stats[i].Serialize(s);
							}
						}
					}
				}
			}
			/// <summary>
			/// Reads fields in the same order. Any non-zero userId byte counts as present, while
			/// stats and each element count as present only for 1. A null stats array and an empty
			/// one come back as distinct values.
			/// </summary>
			public virtual void Deserialize(System.IO.BinaryReader s)
			{
				outcome = (MatchOutcome)s.ReadInt32();
				if(s.ReadByte() == 0) userId = null; else userId = s.ReadString();
				if(s.ReadByte() == 1){
					int i0;
					int n = s.ReadInt32();
					this.stats = new Stat[n];

					for(i0=0;i0<n;i0++){
						if(s.ReadByte() == 1){
							this.stats[i0] = new Stat();
							this.stats[i0].Deserialize(s);
						}else{
							this.stats[i0] = null;
						}
					}
				}else{
					this.stats = null;
				}
			}
		}
	}

	public class SubmitMatchReportResponse
	{
		public SubmitMatchReportResponse ()
		{
		}

		public string reportId{ get; set; }
	}

	[RhRoute("/reports/{reportId}", "GET")]
	public class GetMatchReportRequest
	{
		public GetMatchReportRequest ()
		{
		}
		public string reportId{ get; set; }
	}

	public class MatchReportResponse
	{
		public MatchReportResponse ()
		{
		}

		public UserInfo userInfo{ get; set; }
		public string matchId{ get; set; }
		public DateTime reportedOn{ get; set; }
		public Stat[] stats{ get; set; }
		public Dictionary<string, string> meta{ get; set; }
	}
}
