public partial class BlackcombLoginFlow
{
	/// <summary>
	/// The login flow's social wrapper type, a BentoSocial.WrapperType value.
	/// </summary>
	private BentoSocial.WrapperType socialWrapperType;
}
