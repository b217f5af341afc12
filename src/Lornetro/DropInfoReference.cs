/*
 * Stores a ReferenceID and Loc_Desc text; ToString prints the ID together with ReferenceType.
 */
namespace Lornetro
{
	public partial class DropInfoReference
	{
		public int ReferenceID;
		public string Loc_Desc;

		public override string ToString ()
		{
			return string.Format ("[DropInfoReference: ReferenceType={0}, ReferenceID={1}]", ReferenceType, ReferenceID);
		}
	}
}
