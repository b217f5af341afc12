/*
 * The selectable languages; LocManager maps each one to its file name.
 */
namespace TalviNia
{
	public enum LanguageCode
	{
		EN,
		FR,
		IT,
		DE,
		SP,
		PT,
		JA,
		RU,
	}
}
