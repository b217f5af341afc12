public partial class StarterPackOfferButton
{
	// The offer pack the button shows (the offer pack definition's id and the index of its catalog).
	public enum OfferType
	{
		STARTER_PACK,
		LARGE_STARTER_PACK
	}

	public OfferType offerType;
}
