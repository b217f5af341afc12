/*
 * The kinds of quest, as BlackcombQuestValidator.GetQuestType reports them.
 */
namespace blackcomb.common.services.quest
{
	public enum BlackcombQuestType
	{
		Regular,
		Story,
		RegularDungeon,
		KeyDungeon,
		SecretLocation,
		EventWorld,
		EventSpecialGacha,
		Expired,
	}
}
