using online.common.services.accounts;

/// <summary>
/// The social wrapper of an external identity provider (the reverse of the provider a wrapper links with);
/// the game's own accounts (Roadhouse, e-mail, user name) and unknown providers are Roadhouse's.
/// </summary>
public static class BentoSocialWrapperExtension
{
	public static BentoSocial.WrapperType GetWrapperType(string provider)
	{
		ExternalIdentityProvider identityProvider;
		if (!System.Enum.TryParse(provider, out identityProvider))
		{
			identityProvider = ExternalIdentityProvider.Error;
		}
		switch (identityProvider)
		{
			case ExternalIdentityProvider.Facebook: return BentoSocial.WrapperType.Facebook;
			case ExternalIdentityProvider.GameCenter: return BentoSocial.WrapperType.GameCenter;
			case ExternalIdentityProvider.GooglePlay: return BentoSocial.WrapperType.GooglePlay;
			case ExternalIdentityProvider.Steam: return BentoSocial.WrapperType.Steam;
			default: return BentoSocial.WrapperType.RoadhouseSocial;
		}
	}
}
