/*
 * Singleton front for an IRelationClient that refreshes relations of one type, adds relations and
 * removes them. It follows the same pattern as the invitation manager. StartManager stores the
 * client, and each request chains a failure handler, a success handler and Execute on it. On
 * success a manager-wide event fires before the caller's callback, and every failure is funnelled
 * into one argument-less event.
 */
using System;
using System.Collections.Generic;
using online.client.services.invitation;
using online.client.bootstrap;
using online.common.services.photon;
using online.client.services.relation;
using online.common.services.relation;

public class RelationManager : Singleton<RelationManager> {
    bool _IsInitialized;

    /// <summary>
    /// Null until StartManager runs. The request methods and allRelations use it unchecked, so they
    /// throw if called earlier.
    /// </summary>
    IRelationClient _relationClient;
    /// <summary>
    /// Re-read from the client on every access, with no copy kept by this class.
    /// </summary>
    public Dictionary<long, Dictionary<long, RelationDTO>> allRelations => _relationClient.GetAllRelations();
    public bool Initialized => _IsInitialized;

    public event Action<RelationGetAllTypeResponse> onRefreshRelationTypeSuccess;
    public event Action<RelationRemoveResponse> onRemoveRelationSuccess;
    public event Action<RelationAddResponse> onAddRelationSuccess;
    public event Action onGenericServerFailure;

    public static new void ResetStaticVariables() { Singleton<RelationManager>.SingletonResetStaticVariables(); }
    public void StartManager(IRelationClient relationClient) {
        // A null client throws before either field is set, leaving Initialized false. The message
        // text comes from StopAllConnections.
        if (relationClient == null) throw new InvalidOperationException(
			AuthenticatePhotonClientResponse.StopAllConnections("⛨⛊⛅⛅⛄⛟⚋⛂⛅⛂⛟⛂⛊⛇⛂⛑⛎⚋⛹⛎⛇⛊⛟⛂⛄⛅⛦⛊⛅⛊⛌⛎⛙⚑⚋⛙⛎⛇⛊⛟⛂⛄⛅⛨⛇⛂⛎⛅⛟⚋⛈⛊⛅⛅⛄⛟⚋⛉⛎⚋⛅⛞⛇⛇⚅", 9899));
        _relationClient = relationClient;
        _IsInitialized = true;
    }

    #region Refresh Relation Type 

    /// <summary>
    /// Fetches by relation type id. On success, onRefreshRelationTypeSuccess fires first and then
    /// the caller's onSuccess.
    /// </summary>
    public void RefreshRelationType(long relationTypeId, Action<RelationGetAllTypeResponse> onSuccess = null, Action onFailure = null)
    {
        _relationClient.GetAllType(relationTypeId)
            .WithFailureHandler((x, y, z) => HandleServerCallGenericFailure(x, y, z, onFailure))
            .WithSuccessHandler((x) => HandleRefreshRelationSuccess(x, onSuccess))
            .Execute(120);
    }

    void HandleRefreshRelationSuccess(RelationGetAllTypeResponse response, Action<RelationGetAllTypeResponse> onSuccess = null) {
        onRefreshRelationTypeSuccess?.Invoke(response);
        onSuccess?.Invoke(response);
    }

    #endregion

    #region Remove Relation
    /// <summary>
    /// Removal is addressed by relation id, while AddRelation below takes a user id and a type
    /// instead.
    /// </summary>
    public void RemoveRelation(long relationId, Action<RelationRemoveResponse> onSuccess = null, Action onFailure = null) {
        _relationClient.Remove(relationId)
            .WithFailureHandler((x, y, z) => HandleServerCallGenericFailure(x, y, z, onFailure))
            .WithSuccessHandler((x) => HandleRemoveRelationSuccess(x, onSuccess))
            .Execute(120);
    }

    void HandleRemoveRelationSuccess(RelationRemoveResponse response, Action<RelationRemoveResponse> onSuccess = null) {
        onRemoveRelationSuccess?.Invoke(response);
        onSuccess?.Invoke(response);
    }
    #endregion

    #region Add Relation

    /// <summary>
    /// Subscribers to onAddRelationSuccess are notified before this call's own onSuccess.
    /// </summary>
    public void AddRelation(long userId, long relationType, Action<RelationAddResponse> onSuccess = null, Action onFailure = null) {
        _relationClient.Add(userId, relationType)
            .WithFailureHandler((x, y, z) => HandleServerCallGenericFailure(x, y, z, onFailure))
            .WithSuccessHandler((x) => HandleAddRelationSuccess(x, onSuccess))
            .Execute(120);
    }

    void HandleAddRelationSuccess(RelationAddResponse response, Action<RelationAddResponse> onSuccess = null) {
        onAddRelationSuccess?.Invoke(response);
        onSuccess?.Invoke(response);
    }

    #endregion

    /// <summary>
    /// The request info, reason code and description are all ignored, so every failing request
    /// looks the same to listeners. It always returns true to the request's failure mechanism.
    /// </summary>
    bool HandleServerCallGenericFailure(IRequestInfo info, int reason, string description, Action OnFailure = null) {
        onGenericServerFailure?.Invoke();
        OnFailure?.Invoke();
        return true;
    }
}
