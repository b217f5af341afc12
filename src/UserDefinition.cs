using UnityEngine;
using Lornetro;
using blackcomb.common.services.asyncpvp;
using blackcomb.common.services.players;

/// <summary>
/// User definition: a generic user definition for a player.
/// </summary>
public class UserDefinition
{
	public long userId;										// associated id fro the defined user
	public string name;										// user's selected moniker
	public long level;										// user's level
	public string texture;									// user's relationship to the texture path
	public string divisionIcon;                             // icon path
    public string divisionBG;                               // BG texture path.
    public string rankIcon;                                 // path to the texture
    public int cup;                                         // cup, or PvP status point
    public online.common.services.UserInfo userInfo;        // user's built-in object definition
	public int rank;                                        // user's rank
	public int division;                                    // user's division
    public PvpTeamViewModel pvpTeamViewModel;               // The team viewmodel to use when this player is selected
	public PlayerPartyRecord party;                        // Parties associated to the user
	public bool isHighlighted;                              // whether or not the item should be highlighted

	// Initialize the specified userId, name, level and cup.
	public void Initialize(long userId, long level, int division, int cup, online.common.services.UserInfo userInfo, int rank = -1)
	{
		this.userId = userId;
		if (userInfo != null)
		{
			name = userInfo.displayName;
		}
		this.level = level;
		this.cup = cup;
		this.userInfo = userInfo;
		this.rank = rank;
		this.division = division;
		AsyncPVPPeriodRewardData asyncPvpPeriodRw = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.AsyncPVPPeriodRewardData, division) as AsyncPVPPeriodRewardData;

	    divisionBG   = asyncPvpPeriodRw.BG_name;
	    divisionIcon = asyncPvpPeriodRw.Icon_name;
	}

	public void Initialize()
	{
		Initialize(0, 88, 0, 8888, null);
	}

	// get online.common.services.UserInfo off the UserDefinition type.
	public online.common.services.UserInfo GetUserInfo()
	{
		return userInfo;
	}

	// get AsyncPVPRankingPlayerDTO from UserDefinition type for UI configuration.
	public AsyncPVPRankingPlayerDTO GetAsyncPVPRankingPlayerDTO()
	{
		return new AsyncPVPRankingPlayerDTO
		{
			userId = userId,
			playerLevel = level,
			userInfo = userInfo,
			vp = cup,
			division = division,
			rank = rank
		};
	}
}
