/*
 * Receives invitation handler output as a single string through one callback.
 */
namespace online.client.services.invitation
{
    public interface IInvitationOutputHandler
    {
        void HandleInvitationOutput(string invitationHandlerOutput);
    }
}
