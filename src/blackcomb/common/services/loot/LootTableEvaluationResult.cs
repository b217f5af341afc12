/*
 * Outcome codes of a loot table evaluation: success, one warning, failures.
 */
namespace blackcomb.common.services.loot
{
	public enum LootTableEvaluationResult
	{
		Success,
		WarningEmptyLootInput,
		Failure,
		FailureTypeNotSupported,
		FailureReferenceNotFound,
		FailureUnrecognisedOperator,
	}
}
