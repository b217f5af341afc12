// How the in-app purchase system came up: fully, with some catalogs missing,
// or not at all.
public enum IAPManagerState
{
    SUCCESS,
    SUCCESS_WITH_ERRORS,
    CRITICAL_ERROR,
}
