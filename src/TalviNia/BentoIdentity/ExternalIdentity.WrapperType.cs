/*
 * Adds to ExternalIdentity a wrapper type that only the class itself can set.
 */
namespace TalviNia.BentoIdentity
{
	public sealed partial class ExternalIdentity
	{
		public BentoSocial.WrapperType WrapperType { get; private set; }
	}
}
