using common.x.tinyjson;

namespace Lornetro
{
public partial class SimTunableObject
{
	// The data file (and id range) this object belongs to.
	[Exclude]
	public SimDataTypes dataType;
}
}
