/*
 * Adds the ReferenceType string field to the drop info reference.
 */
namespace Lornetro
{
	public partial class DropInfoReference
	{
		public string ReferenceType;
	}
}
