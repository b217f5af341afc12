namespace online.common.validation
{
    /// <summary>
    /// Represents a Validator that will execute IValidationRule instances
    /// associated with a specific validation target type.
    /// </summary>
    /// <typeparam name="TValidationTarget">The type of the validation target.</typeparam>
    public interface IValidator<TValidationTarget>
    {
        /// <summary>
        /// Inspects the input argument against its registered validation rules and
        /// invokes the configured error handler logic when violations occur.
        /// </summary>
        /// <param name="t">The input to validate.</param>
        /// <returns>The ValidationResult representing the results of executing this Validator's rules against the provided input.</returns>
        ValidationResult Validate(TValidationTarget t);
    }
    
    /// <summary>
    /// Represents a Validator that will execute IValidationRule instances
    /// against a validation target instance.
    /// </summary>
    public interface IValidator
    {
        /// <summary>
        /// Inspects the input argument against its registered validation rules and
        /// invokes the configured error handler logic when violations occur.
        /// </summary>
        /// <param name="o">The input to validate.</param>
        /// <returns>The ValidationResult representing the results of executing this Validator's rules against the provided input.</returns>
        ValidationResult Validate(object o);
    }
}
