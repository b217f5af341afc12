using System.Linq.Expressions;

namespace online.common.validation
{
    /// <summary>
    /// Represents a boolean rule that can be executed to validate
    /// an input argument.
    /// </summary>
    /// <typeparam name="TValidationTarget">The type of the input to validate.</typeparam>
    /// <typeparam name="TField">The type of property being validated by this rule.</typeparam>
    public interface IValidationRule<TValidationTarget, out TField>
    {
        /// <summary>
        /// Executes this rule. 
        /// </summary>
        /// <param name="t">The input to apply the validation logic to.</param>
        /// <returns>A ValidationRuleResult.</returns>
        ValidationRuleResult Execute(TValidationTarget t);
    }
}
