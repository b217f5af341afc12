namespace online.common.validation
{
	/// <summary>
	/// The outcome of one rule (what an IValidationRule answers).
	/// </summary>
	public class ValidationRuleResult
	{
	}
}
