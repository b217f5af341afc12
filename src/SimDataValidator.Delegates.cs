public partial class SimDataValidator
{
	public partial class ValidationForObjects
	{
		/// <summary>
		/// Returns whether a field's value passes the check.
		/// </summary>
		public delegate bool ObjectFieldCheck(object fieldValue);
	}

	public partial class ValidateID
	{
		/// <summary>
		/// Returns whether the given object meets the condition.
		/// </summary>
		public delegate bool CheckCondition(object objectToCheck);
	}

	public partial class ValidateIntValue
	{
		/// <summary>
		/// Returns whether an int value passes.
		/// </summary>
		public delegate bool intValueCheck(int intValue);
	}
}
