/*
 * Two string result codes, Success and Failure, for setting a user relation policy.
 */
namespace online.common.services.relation
{
    public static class SetUserRelationPolicyAdminResult
    {
        public const string Success = "Success";
        public const string Failure = "Failure";
    }
}
