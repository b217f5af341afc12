// Player preference keys of the special offers (the offer type's index is appended).
public static class SpecialOffersOffer
{
	public const string KEY_STARTER_LAST_SHOWN = "StarterPack";
}
