namespace online.common.validation
{
	/// <summary>
	/// The outcome of validating a value (what an IValidator answers).
	/// </summary>
	public class ValidationResult
	{
	}
}
