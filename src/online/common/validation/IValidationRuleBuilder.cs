using System.Linq.Expressions;

namespace online.common.validation
{
    /// <summary>
    /// Marker interface to indicate that implementing types is an IValidationRuleBuilder<,>.
    /// 
    /// We provide this just so we can eliminating some unchecked generic casts and simplify the
    /// implementation.
    /// </summary>
    internal interface IValidationRuleBuilder
    {
        /// <summary>
        /// Gets the associated IValidationRule for this IValidationRuleBuilder.
        /// </summary>
        IValidationRule Rule { get; }
    }
}
