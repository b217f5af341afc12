/*
 * Declares an invitation client. Start seeds it from a get response, the request methods send,
 * cancel, refresh or set status on the server, and the On... methods apply pushed additions,
 * removals and limit changes. Readers return invitations per type, by id, or all of them in nested
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using online.client.bootstrap;
using online.common.services.invitation;

namespace online.client.services.invitation
{
    public interface IInvitationClient
    {
        void Start(InvitationGetResponse response);

        [Obsolete("Use RefreshAll instead. To be removed.")]
        IServiceRequest<InvitationGetResponse> Get();

        IServiceRequest<InvitationGetResponse> RefreshAll();

        IServiceRequest<InvitationSendResponse> Send(long destUserId, long invitationTypeId);

        IServiceRequest<InvitationCancelResponse> Cancel(long invitationId);

        IServiceRequest<InvitationSetStatusResponse> SetStatus(long invitationId, InvitationStatus status);

        InvitationDTO[] GetInvitationsHandledBy(IInvitationOutputHandler invitationOutputHandler);

        /// <summary>
        /// Handlers are registered by type name, while the readers and limits use numeric type ids.
        /// </summary>
        void AddInvitationOutputHandler(string invitationTypeName, IInvitationOutputHandler outputHandler);

        void OnInvitationReceived(InvitationDTO invitation);

        void OnInvitationRemoved(InvitationDTO invitation);

        void OnInvitationLimitChanged(long invitationTypeId, long limit);

        InvitationDTO[] GetInvitations(long invitationTypeId);

        Dictionary<long, Dictionary<long, InvitationDTO>> GetAllInvitations();

        long GetInvitationLimit(long invitationTypeId);

        InvitationDTO GetInvitation(long invitationId);
    }
}
