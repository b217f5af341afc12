public partial class TutorialConvertTapsOnBattleButtonNode
{
	/// <summary>
	/// The battle buttons whose taps the node converts. battleButton picks one.
	/// </summary>
	public enum BattleButtonTypes
	{
		MenuBtns,
		PrimaryActionBtn,
		EnergyActionBtn,
		SpecialActionBtn,
		PassiveBtn,
		PlayerSwappers
	}

	public BattleButtonTypes battleButton;
}
