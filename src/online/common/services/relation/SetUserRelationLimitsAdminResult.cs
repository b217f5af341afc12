/*
 * Two string result codes, Success and Failure, for setting user relation limits.
 */
namespace online.common.services.relation
{
    public static class SetUserRelationLimitsAdminResult
    {
        public const string Success = "Success";
        public const string Failure = "Failure";
    }
}
