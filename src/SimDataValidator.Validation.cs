using Lornetro;

public partial class SimDataValidator
{
	public abstract partial class Validation
	{
		// The data type the checked ids refer to (LENGTH: none).
		protected SimDataTypes simDataType;
	}
}
