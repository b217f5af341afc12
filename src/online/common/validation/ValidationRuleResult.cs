namespace online.common.validation
{
	/// <summary>
	/// The outcome of one rule: whether it held, and the message of a rule that failed.
	/// </summary>
	public class ValidationRuleResult
	{
		public static readonly ValidationRuleResult Success = new ValidationRuleResult(true, null, null);

		public ValidationRuleResult(bool isValid, string fieldName, string message)
		{
			IsValid = isValid;
			FieldName = fieldName;
			Message = message;
		}

		public bool IsValid { get; private set; }

		public string FieldName { get; private set; }

		public string Message { get; private set; }
	}
}
