namespace blackcomb.common.services.quest
{
	public partial class BlackcombQuestValidator
	{
		/// <summary>
		/// Player meta class and key of the player's role; game masters may play secret locations at once.
		/// </summary>
		public const string META_KEY_ROLE = "role";
		public const string META_VALUE_ROLE_PLAYER_GM = "gm";
	}
}
