using System;
using System.Linq.Expressions;

namespace online.common.validation
{
    /// <summary>
    /// Contains logic to build/configure an instance of an IValidationRule
    /// </summary>
    /// <typeparam name="TValidationTarget">The type of input to validate.</typeparam>
    /// <typeparam name="TField">The type or the field or property being validated.</typeparam>
    public interface IValidationRuleBuilder<TValidationTarget, TField>
    {
        /// <summary>
        /// Gets the IValidationRule associated with this builder. 
        /// </summary>
        IValidationRule<TValidationTarget, TField> Rule { get; }

        /// <summary>
        /// Specifies to perform additional validation checks on the validation target.
        /// </summary>
        /// <param name="predicate">Predicate to check against an instance of the <typeparamref name="TField"/> type.</param>
        /// <returns>The IValidationRuleBuilder for further configuration.</returns>
        IValidationRuleBuilder<TValidationTarget, TField> Must(Func<TField, bool> predicate);

        /// <summary>
        /// Specifies a predicate that must evaluate to true in order for the current validation rule
        /// to be evaluated.
        /// </summary>
        /// <param name="predicate">The Predicate that must evaluate to true.</param>
        /// <returns>The IValidationRuleBuilder for further configuration.</returns>
        IValidationRuleBuilder<TValidationTarget, TField> When(Func<TField, bool> predicate);

        /// <summary>
        /// Specifies to cascade validation results between rule executions. When enabled,
        /// the validation engine will stop executing the associated rule when one of its system
        /// rules fails.
        /// </summary>
        /// <returns>The IValidationRuleBuilder for further configuration.</returns>
        IValidationRuleBuilder<TValidationTarget, TField> Cascade();

        /// <summary>
        /// Specifies the message to include in the Validationresult, which describes
        /// validation rule violations.
        /// </summary>
        /// <param name="message">The message associated with the violation.</param>
        /// <returns>The IValidationRuleBuilder for further configuration.</returns>
        IValidationRuleBuilder<TValidationTarget, TField> WithMessage(string message);

        /// <summary>
        /// Specifies the message format string to use as well as invokes the Func{T, object} to retrieve
        /// the formatting argument. This method allows for late binding of the message.
        /// </summary>
        /// <param name="format">The format string.</param>
        /// <param name="formatArg">A function retrieve the formatting argument.  This method will get executed immediately after the rule fails.</param>
        /// <returns>The IValidationRuleBuilder for further configuration.</returns>
        IValidationRuleBuilder<TValidationTarget, TField> WithMessage(string format, Func<TValidationTarget, object> formatArg);
    }
}
