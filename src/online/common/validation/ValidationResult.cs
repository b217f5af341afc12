using System.Collections.Generic;
using System.Linq;

namespace online.common.validation
{
	/// <summary>
	/// The outcome of validating a value: valid when every rule held; the failed rules otherwise.
	/// </summary>
	public class ValidationResult
	{
		private readonly List<ValidationRuleResult> failures = new List<ValidationRuleResult>();

		public ValidationResult()
		{
		}

		public ValidationResult(IEnumerable<ValidationRuleResult> results)
		{
			foreach (ValidationRuleResult result in results)
			{
				Add(result);
			}
		}

		public void Add(ValidationRuleResult result)
		{
			if (result != null && !result.IsValid)
			{
				failures.Add(result);
			}
		}

		public bool IsValid
		{
			get { return failures.Count == 0; }
		}

		public IList<ValidationRuleResult> Failures
		{
			get { return failures; }
		}

		public override string ToString()
		{
			return IsValid ? "Valid" : string.Join("; ", failures.Select(f => f.FieldName + ": " + f.Message).ToArray());
		}
	}
}
