/// <summary>
/// How the store's start-up ended: fine, fine with some catalogs or products missing, or unusable.
/// </summary>
public enum IAPManagerState
{
	SUCCESS,
	SUCCESS_WITH_ERRORS,
	CRITICAL_ERROR
}
