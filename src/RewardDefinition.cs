using UnityEngine;

/// <summary>
/// Reward definition: Generic ELO system reward definition. This is abstracted to help define the reward-based
/// dispositions in usage to sort any kind of reward or promotion system in-game.
/// </summary>
public class RewardDefinition
{
	public string name;																// name of the title
	public string icon;																// path to the texture
	public int rankNeeded;															// rank to track (typically in tens or hundreds)
	public int cupNeeded;															// cup level to track (typically in hundreds or thousands)
	public int reward;																// the reward value
	public bool isHighlighted;														// whether or not the item should be highlighted

	public string divisionIcon;                                                     // icon path
	public string divisionBG;                                                       // BG texture path.
	public string romanNumber;                                                      // icon path
	public int id;                                                                  // id

	/// <summary>
	/// Generic mock, testing init.
	/// </summary>
	public void Initialize()
	{
		name = "Orange Diamond";
		icon = "UI/Graphics/RankIcons/2096-two-thousand-and-ninety-six__1089-1092.dds";
		rankNeeded = 10000;
		cupNeeded = 7777;
		reward = 20;
	}

	/// <summary>
	/// Initialize the specified name, rankRequirement and cupRequirement.
	/// </summary>
	/// <param name="name">Name.</param>
	/// <param name="rankRequirement">Rank requirement.</param>
	/// <param name="victoryPointReq">Cup requirement.</param>
	public void Initialize(string name, int rankRequirement, int victoryPointReq, long reward_itemTx_id, string divisionBG, string divisionIcon, string romanNumber, int id)
	{
		this.name = name;
		this.icon = "UI/Graphics/RankIcons";
		this.rankNeeded = rankRequirement;
		this.cupNeeded = victoryPointReq;
		this.reward = (int)reward_itemTx_id;

		this.divisionBG = divisionBG;
		this.divisionIcon = divisionIcon;
		this.romanNumber = romanNumber;
		this.id = id;
	}
}
