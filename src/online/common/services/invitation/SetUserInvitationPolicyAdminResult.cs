/*
 * Two string result codes, Success and Failure, for setting a user invitation policy.
 */
namespace online.common.services.invitation
{
    public static class SetUserInvitationPolicyAdminResult
    {
        public const string Success = "Success";
        public const string Failure = "Failure";
    }
}
