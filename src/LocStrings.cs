// Class: LocStrings
//
// Localisation keys of the PvP defense team selection; each key is its own value
// (TeamSelection_TeamName is followed by the team's number, from 1).
//
public static class LocStrings
{
	public const string PVP_Defense_No_Eddie = "PVP_Defense_No_Eddie";
	public const string PVP_Defense_Party_Cost = "PVP_Defense_Party_Cost";
	public const string PVP_Defense_Team_Server_Error = "PVP_Defense_Team_Server_Error";
	public const string PVP_Defense_Test_No_Eddie = "PVP_Defense_Test_No_Eddie";
	public const string PVP_Defense_Test_Party_Cost = "PVP_Defense_Test_Party_Cost";
	public const string TeamSelection_TeamName = "TeamSelection_TeamName";
	public const string Tutorial_Title_Info = "Tutorial_Title_Info";
}
