/*
 * Two string result codes, Success and Failure, for setting user invitation limits.
 */
namespace online.common.services.invitation
{
    public static class SetUserInvitationLimitsAdminResult
    {
        public const string Success = "Success";
        public const string Failure = "Failure";
    }
}
