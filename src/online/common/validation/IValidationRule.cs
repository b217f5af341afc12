using System.Linq.Expressions;

namespace online.common.validation
{
    /// <summary>
    /// Represents a boolean rule that can be executed to validate
    /// an input argument.
    /// </summary>
    public interface IValidationRule
    {
        /// <summary>
        /// Executes this rule. 
        /// </summary>
        /// <param name="o">The input to apply the validation logic to.</param>
        /// <returns>A ValidationRuleResult.</returns>
        ValidationRuleResult Execute(object o);
    }
}
