/*
 * Wraps an IInvitationClient in a singleton that sends, accepts, rejects, cancels and refreshes
 * invitations. StartManager must run first to store the client. Each public request method then
 * builds a call on that client, attaches a failure handler and a success handler, and executes it.
 * On success the matching manager-wide event fires first, then the caller's own callback. On
 * failure the shared onGenericServerFailure event fires, then the caller's onFailure. Invitation
 * data is read through allInvitations, which asks the client on every read.
 */
using System;
using System.Collections.Generic;
using online.client.services.invitation;
using online.client.bootstrap;
using online.common.services.invitation;
using online.common.services.photon;

public class InvitationManager : Singleton<InvitationManager>
{
    bool _isInitialized;
    /// <summary>
    /// Null until StartManager runs. Every request method and allInvitations dereference it without
    /// a check, so calling them earlier throws a NullReferenceException.
    /// </summary>
    IInvitationClient _invitationClient;

    public bool Initialized => _isInitialized;

    public event Action<InvitationSendResponse> onSendInvitationSuccess;
    public event Action<InvitationSetStatusResponse> onAcceptInvitationSuccess;
    public event Action<InvitationSetStatusResponse> onRejectInvitationSuccess;
    public event Action<InvitationCancelResponse> onCancelInvitationSuccess;
    public event Action<InvitationGetResponse> onRefreshInvitationsSuccess;
    public event Action onGenericServerFailure;
    /// <summary>
    /// Not cached here: each read returns whatever the client's GetAllInvitations gives back at
    /// that moment, as a dictionary of dictionaries keyed by long at both levels.
    /// </summary>
    public Dictionary<long, Dictionary<long, InvitationDTO>> allInvitations => _invitationClient.GetAllInvitations();

    /// <summary>
    /// The new modifier hides an inherited static member of the same name; this simply forwards to
    /// the base singleton reset for this type.
    /// </summary>
    public static new void ResetStaticVariables() { Singleton<InvitationManager>.SingletonResetStaticVariables(); }

    /// <summary>
    /// Calling this again replaces the stored client, and Initialized stays true.
    /// </summary>
    public void StartManager(IInvitationClient invitationClient)
    {
        // A null client is rejected before any field changes, so the manager stays uninitialized
        // after the exception. The message text comes from StopAllConnections.
        if (invitationClient == null) throw new InvalidOperationException(AuthenticatePhotonClientResponse.StopAllConnections("ᙂᙠᙯᙯ᙮ᙵᘡᙨᙯᙨᙵᙨᙠ᙭ᙨᙻᙤᘡᙈᙯᙷᙨᙵᙠᙵᙨ᙮ᙯᙌᙠᙯᙠᙦᙤᙳᘻᘡᙨᙯᙷᙨᙵᙠᙵᙨ᙮ᙯᙂ᙭ᙨᙤᙯᙵᘡᙢᙠᙯᙯ᙮ᙵᘡᙣᙤᘡᙯᙴ᙭᙭ᘯ", 5633));
        _invitationClient = invitationClient;
        _isInitialized = true;
    }

    public void RefreshAllInvitations(Action<InvitationGetResponse> onSuccess = null, Action onFailure = null)
    {
        // Both handlers are attached before Execute runs the call. The 120 passed here is the same
        // value every request in this class uses.
        _invitationClient.RefreshAll()
            .WithFailureHandler((x, y, z) => HandleServerCallGenericFailure(x, y, z, onFailure))
            .WithSuccessHandler((x) => HandleRefreshInvitationsSuccess(x, onSuccess))
            .Execute(120);

    }
    /// <summary>
    /// Subscribers to the event see the response before the per-call callback does, and either one
    /// may be absent.
    /// </summary>
    void HandleRefreshInvitationsSuccess(InvitationGetResponse response, Action<InvitationGetResponse> onSuccess = null)
    {
        onRefreshInvitationsSuccess?.Invoke(response);
        onSuccess?.Invoke(response);

    }

    public void SendInvitation(long userId, long invitationTypeId, Action<InvitationSendResponse> onSuccess = null, Action onFailure = null)
    {
        _invitationClient.Send(userId, invitationTypeId)
            .WithFailureHandler((x, y, z) => HandleServerCallGenericFailure(x, y, z, onFailure))
            .WithSuccessHandler((x) => HandleSendInvitationSuccess(x, onSuccess))
            .Execute(120);
    }
    void HandleSendInvitationSuccess(InvitationSendResponse response, Action<InvitationSendResponse> onSuccess = null)
    {
        onSendInvitationSuccess?.Invoke(response);
        onSuccess?.Invoke(response);
    }

    /// <summary>
    /// Accepting and rejecting both go through SetStatus. They differ only in the status value sent
    /// and in which event fires on success.
    /// </summary>
    public void AcceptInvitation(long invitationId, Action<InvitationSetStatusResponse> onSuccess = null, Action onFailure = null)
    {
        _invitationClient.SetStatus(invitationId, InvitationStatus.Accepted)
            .WithFailureHandler((x, y, z) => HandleServerCallGenericFailure(x, y, z, onFailure))
            .WithSuccessHandler((x) => HandleAcceptInvitationSuccess(x, onSuccess))
            .Execute(120);
    }

    void HandleAcceptInvitationSuccess(InvitationSetStatusResponse response, Action<InvitationSetStatusResponse> onSuccess = null)
    {
        onAcceptInvitationSuccess?.Invoke(response);
        onSuccess?.Invoke(response);
    }

    public void RejectInvitation(long invitationId, Action<InvitationSetStatusResponse> onSuccess = null, Action onFailure = null)
    {
        _invitationClient.SetStatus(invitationId, InvitationStatus.Rejected)
            .WithFailureHandler((x, y, z) => HandleServerCallGenericFailure(x, y, z, onFailure))
            .WithSuccessHandler((x) => HandleRejectInvitationSuccess(x, onSuccess))
            .Execute(120);
    }

    /// <summary>
    /// Unlike the other handlers, onSuccess has no default here, but the lambda in RejectInvitation
    /// always supplies it, possibly as null.
    /// </summary>
    void HandleRejectInvitationSuccess(InvitationSetStatusResponse response, Action<InvitationSetStatusResponse> onSuccess)
    {
        onRejectInvitationSuccess?.Invoke(response);
        onSuccess?.Invoke(response);
    }

    public void CancelInvitation(long invitationId, Action<InvitationCancelResponse> onSuccess = null, Action onFailure = null)
    {
        _invitationClient.Cancel(invitationId)
            .WithFailureHandler((x, y, z) => HandleServerCallGenericFailure(x, y, z, onFailure))
            .WithSuccessHandler((x) => HandleCancelInvitationSuccess(x, onSuccess))
            .Execute(120);
    }

    void HandleCancelInvitationSuccess(InvitationCancelResponse response, Action<InvitationCancelResponse> onSuccess = null)
    {
        onCancelInvitationSuccess?.Invoke(response);
        onSuccess?.Invoke(response);
    }

    /// <summary>
    /// All three error details are dropped: listeners get no arguments, so they cannot tell which
    /// request failed or why. The true result goes back to whatever invokes the failure handler.
    /// </summary>
    bool HandleServerCallGenericFailure(IRequestInfo info, int reason, string description, Action onFailure = null)
    {
        onGenericServerFailure?.Invoke();
        onFailure?.Invoke();
        return true;
    }
}
