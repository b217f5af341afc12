namespace blackcomb.common.services.teamdecks
{
	/// <summary>
	/// One saved team: item instance ids of the three eddies and three allies, 0 for an empty place.
	/// </summary>
	public class BlackcombTeamDeckDto
	{
		public BlackcombTeamDeckDto()
		{
		}

		/// <summary>
		/// Instance ids in the order e1, e2, e3, a1, a2, a3; missing places stay empty.
		/// </summary>
		public BlackcombTeamDeckDto(long[] instanceIds)
		{
			if (instanceIds == null)
			{
				return;
			}

			e1 = instanceIds.Length > 0 ? instanceIds[0] : 0;
			e2 = instanceIds.Length > 1 ? instanceIds[1] : 0;
			e3 = instanceIds.Length > 2 ? instanceIds[2] : 0;
			a1 = instanceIds.Length > 3 ? instanceIds[3] : 0;
			a2 = instanceIds.Length > 4 ? instanceIds[4] : 0;
			a3 = instanceIds.Length > 5 ? instanceIds[5] : 0;
		}

		public long e1 { get; set; }
		public long e2 { get; set; }
		public long e3 { get; set; }
		public long a1 { get; set; }
		public long a2 { get; set; }
		public long a3 { get; set; }

		public override string ToString()
		{
			return string.Format("{0},{1},{2},{3},{4},{5}", e1, e2, e3, a1, a2, a3);
		}
	}
}
