/*
 * Keeps a client-side cache of the player's social graph and turns UI actions into server calls,
 * refreshing that cache when the results arrive. Initialize subscribes once to events from
 * RelationManager, InvitationManager, GameAccountManager and the remote-inspect client, then
 * ReInitialize fills the local dictionaries from those managers. Later success handlers patch or
 * rebuild the dictionaries and raise the matching public events, while failures funnel into
 * onGenericServerCallFailure. Relation type 1 fills the garletor maps and type 3 fills the trooper
 * maps and pending invitations. Initialize must run before the query methods return anything,
 * because every dictionary starts empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Lornetro;
using Lornetro.Events;
using blackcomb.common.services;
using blackcomb.common.services.hash;
using blackcomb.common.services.inspect;
using blackcomb.common.services.relation;
using online.client.bootstrap;
using online.common.services;
using online.common.services.accounts;
using online.common.services.invitation;
using online.common.services.relation;
using online.common.services.social;
using TalviNia.Analytics;
using UnityEngine;

public class BlackcombSocialFriendsManager : Singleton<BlackcombSocialFriendsManager>
{
    public event Action onSearchComplete;
    public event Action onInvitationSentSuccess;
    public event Action onCancelInvitationSuccess;
    public event Action onRemoveFriendSuccess;
    public event Action onAddFriendSuccess;
    public event Action onAcceptInvitationSuccess;
    public event Action onRejectInvitationSuccess;
    public event Action onRefreshFriendsSuccess;
    public event Action onInitializationSuccess;
    public event Action onUpdateRecommendedFriendsSuccess;
    public event Action onRefreshInvitationsSuccess;
    public event Action onGenericServerCallFailure;

    /// <summary>
    /// Set only at the end of ReInitialize, after onInitializationSuccess has fired, so listeners
    /// of the first initialization still read false here.
    /// </summary>
    public bool IsInitialized = false;
    public bool IsBlackcombSocialAvailable
    {
        get
        {
            // Fails closed: if the remote variable string does not parse as a bool, leanplumSynced
            // stays false and the property returns false even when the manager is ready.
            bool leanplumSynced = false;
            bool.TryParse(LeanplumManager.variables[RelationClientConstants.TYPE_BC_REQUEST].valueString, out leanplumSynced);
            return LeanplumManager.Exists &&
                   LeanplumManager.Instance.initialized &&
                   leanplumSynced;
        }
    }

    /// <summary>
    /// Counts the UserInfo map rather than the relation-id map, so a trooper added through an
    /// accepted invitation counts here straight away.
    /// </summary>
    public bool HasTroopers { get { return trooperUserIdtoUserInfo.Count > 0; } }
    private const int MIN_DIGITS_IN_ID = 3;

    /// <summary>
    /// Keyed by ExternalIdentityDTO.id converted to long; the values carry the UserInfo that the
    /// query methods return.
    /// </summary>
    public Dictionary<long, ExternalIdentityDTO> socialNetworkFriends = new Dictionary<long, ExternalIdentityDTO>();

    // Mapping from user ID to a relation ID
    public Dictionary<long, long> garletorUserIdtoRelationId = new Dictionary<long, long>();
    // Mapping from user ID to a UserInfo (user name and id data only)
    public Dictionary<long, UserInfo> garletorUserIdtoUserInfo = new Dictionary<long, UserInfo>();

    // Mapping from trooper user ID to a relation ID
    public Dictionary<long, long> trooperUserIdtoRelationId = new Dictionary<long, long>();
    // Mapping from trooper user ID to a UserInfo (user name and id data only)
    public Dictionary<long, UserInfo> trooperUserIdtoUserInfo = new Dictionary<long, UserInfo>();

    // Mapping of user ID to userInfo of recommended friends
    public Dictionary<long, UserInfo> recommendedFriends = new Dictionary<long, UserInfo>();

    // Mapping of invite ID to invite DTO for invitations received from other players
    public Dictionary<long, InvitationDTO> invitationsReceived = new Dictionary<long, InvitationDTO>();

    // Mapping of invite ID to invite DTO for invitations sent to other players
    public Dictionary<long, InvitationDTO> invitationsSent = new Dictionary<long, InvitationDTO>();

    /// <summary>
    /// Stays null until the first search, whether the search matched nothing locally or the server
    /// answered; set to an empty array for input that matches no pattern.
    /// </summary>
    public UserInfo[] searchResults;

    public static new void ResetStaticVariables()
    {
        Singleton<BlackcombSocialFriendsManager>.SingletonResetStaticVariables();
    }

    /// <summary>
    /// Subscriptions are added only on the first call; later calls just rebuild the caches, which
    /// keeps handlers from being attached twice. The unlink lambda is anonymous, so it cannot be
    /// detached later by reference.
    /// </summary>
    public void Initialize()
    {
        if (this.IsInitialized)
        {
            ReInitialize();
            return;
        }

        Singleton<RelationManager>.Instance.onAddRelationSuccess += HandleFriendAddSuccess;
        Singleton<RelationManager>.Instance.onRefreshRelationTypeSuccess += HandleFriendsRefreshSuccess;
        Singleton<InvitationManager>.Instance.onSendInvitationSuccess += HandleInvitationSendSuccess;
        Singleton<InvitationManager>.Instance.onCancelInvitationSuccess += HandleInvitationCancelSuccess;
        Singleton<InvitationManager>.Instance.onAcceptInvitationSuccess += HandleInvitationAcceptSuccess;
        Singleton<InvitationManager>.Instance.onRejectInvitationSuccess += HandleInvitationDeclineSuccess;
        Singleton<InvitationManager>.Instance.onRefreshInvitationsSuccess += HandleInvitationsRefreshSuccess;
        GameAccountManager.Instance.onClientReportFriendsSuccess += RefreshSNFriends;
        GameAccountManager.Instance.onUnlinkSuccess += (UnlinkExternalIdentityResponse unlink) => { RefreshSNFriends(); };
        Singleton<RelationManager>.Instance.onGenericServerFailure += HandleGenericServerFailure;
        Singleton<InvitationManager>.Instance.onGenericServerFailure += HandleGenericServerFailure;
        BlackcombOnlineManager.Instance.Client.RemoteInspectClient.onRemoteInspectSuccess += HandleTrooperUpdateSuccess;
        ReInitialize();
    }

    /// <summary>
    /// Rebuilds every cache from the managers' current data rather than from a server call, so it
    /// reflects whatever those managers last loaded. The cache helpers use Dictionary.Add, which
    /// throws on a repeated key, so each map is cleared before it is refilled.
    /// </summary>
    public void ReInitialize()
    {
        socialNetworkFriends.Clear();
        recommendedFriends.Clear();
        invitationsReceived.Clear();
        invitationsSent.Clear();
        ClearGarletorRelationInfoCache();
        ClearTrooperRelationInfoCache();

        // Unlike RefreshSNFriends, this loop has no ContainsKey guard, so the friends list must
        // not hold two entries whose ids convert to the same long.
        foreach (ExternalIdentityDTO i in GameAccountManager.Instance.FriendsList)
        {
            socialNetworkFriends.Add(Convert.ToInt64(i.id), i);
        }

        // Outer key is relation type, inner key is relation id; each relation is re-keyed here by
        // its destination user's id.
        Dictionary<long, Dictionary<long, RelationDTO>> allRelations = Singleton<RelationManager>.Instance.allRelations;

        if (allRelations.ContainsKey(1L))
        {
            foreach (KeyValuePair<long, RelationDTO> k in allRelations[1L])
            {
                CacheGarletorRelationInfo(Convert.ToInt64(k.Value.dest_user.id), k.Value);
            }
        }

        if (allRelations.ContainsKey(3L))
        {
            foreach (KeyValuePair<long, RelationDTO> k in allRelations[3L])
            {
                CacheTrooperRelationInfo(Convert.ToInt64(k.Value.dest_user.id), k.Value);
            }
        }

        CacheInvitations();

        if (onInitializationSuccess != null)
        {
            onInitializationSuccess();
        }

        IsInitialized = true;
    }

    private void ClearGarletorRelationInfoCache()
    {
        garletorUserIdtoUserInfo.Clear();
        garletorUserIdtoRelationId.Clear();
    }

    private void ClearTrooperRelationInfoCache()
    {
        trooperUserIdtoUserInfo.Clear();
        trooperUserIdtoRelationId.Clear();
    }

    /// <summary>
    /// Writes both garletor maps together so they stay in step; Add throws if the id is already
    /// cached, so callers clear the maps first or add a user not yet present.
    /// </summary>
    private void CacheGarletorRelationInfo(long garletorId, RelationDTO relationDTO)
    {
        garletorUserIdtoUserInfo.Add(garletorId, relationDTO.dest_user);
        garletorUserIdtoRelationId.Add(garletorId, relationDTO.id);
    }

    /// <summary>
    /// Same pairing as the garletor helper, for the two trooper maps; RemoveTrooperRelationInfo
    /// undoes both writes.
    /// </summary>
    private void CacheTrooperRelationInfo(long trooperUserId, RelationDTO relationDTO)
    {
        trooperUserIdtoUserInfo.Add(trooperUserId, relationDTO.dest_user);
        trooperUserIdtoRelationId.Add(trooperUserId, relationDTO.id);
    }

    private void RemoveTrooperRelationInfo(long trooperUserId)
    {
        trooperUserIdtoRelationId.Remove(trooperUserId);
        trooperUserIdtoUserInfo.Remove(trooperUserId);
    }

    private void RemoveGarletorRelationInfo(long garletorId)
    {
        garletorUserIdtoUserInfo.Remove(garletorId);
        garletorUserIdtoRelationId.Remove(garletorId);
    }

    /// <summary>
    /// Reads only type 3 invitations and keeps only Pending ones, filing each by whether the
    /// logged-in user is the sender or the receiver. An invitation where neither side is the
    /// logged-in user is ignored. Callers clear both invitation maps first, because Add throws on a
    /// repeated invitation id.
    /// </summary>
    private void CacheInvitations()
    {
        Dictionary<long, Dictionary<long, InvitationDTO>> allInvitations = Singleton<InvitationManager>.Instance.allInvitations;
        Dictionary<long, InvitationDTO> trooperInvitations;
        if (!allInvitations.TryGetValue(3L, out trooperInvitations)) return;
        foreach (KeyValuePair<long, InvitationDTO> kvp in trooperInvitations)
        {
            if (kvp.Value.status.Equals(InvitationStatus.Pending))
            {
                if (kvp.Value.src_user.id.Equals(GameAccountManager.Instance.LoginUserId))
                {
                    invitationsSent.Add(kvp.Value.id, kvp.Value);
                }
                else if (kvp.Value.dest_user.id.Equals(GameAccountManager.Instance.LoginUserId))
                {
                    invitationsReceived.Add(kvp.Value.id, kvp.Value);
                }
            }
        }
    }

    /// <summary>
    /// Returns an empty array when the account is not linked with the Facebook wrapper, even if
    /// socialNetworkFriends holds entries. Results are de-duplicated by the UserInfo id string.
    /// </summary>
    public UserInfo[] GetAllSocialNetworkFriends()
    {
        Dictionary<string, UserInfo> dictionary = new Dictionary<string, UserInfo>();
        if (GameAccountManager.Instance.IsLinkedWithWrapper(BentoSocial.WrapperType.Facebook))
        {
            foreach (KeyValuePair<long, ExternalIdentityDTO> kvp in socialNetworkFriends)
            {
                if (!dictionary.ContainsKey(kvp.Value.userInfo.id))
                {
                    dictionary.Add(kvp.Value.userInfo.id, kvp.Value.userInfo);
                }
            }
        }
        return dictionary.Values.ToArray();
    }

    /// <summary>
    /// Collapses entries that share a UserInfo id into one, so the array holds one element per
    /// distinct id.
    /// </summary>
    public UserInfo[] GetAllGARLETORFriends()
    {
        Dictionary<string, UserInfo> dictionary = new Dictionary<string, UserInfo>();
        foreach (KeyValuePair<long, UserInfo> kvp in garletorUserIdtoUserInfo)
        {
            if (!dictionary.ContainsKey(kvp.Value.id))
            {
                dictionary.Add(kvp.Value.id, kvp.Value);
            }
        }
        return dictionary.Values.ToArray();
    }

    public UserInfo[] GetAllTroopers()
    {
        return trooperUserIdtoUserInfo.Values.ToArray();
    }

    /// <summary>
    /// Returns the senders of pending received invitations, one per sender id, so two invitations
    /// from the same user yield a single entry.
    /// </summary>
    public UserInfo[] GetInvitationsReceived()
    {
        Dictionary<string, UserInfo> dictionary = new Dictionary<string, UserInfo>();
        foreach (KeyValuePair<long, InvitationDTO> kvp in invitationsReceived)
        {
            if (!dictionary.ContainsKey(kvp.Value.src_user.id))
            {
                dictionary.Add(kvp.Value.src_user.id, kvp.Value.src_user);
            }
        }
        return dictionary.Values.ToArray();
    }

    /// <summary>
    /// Mirrors GetInvitationsReceived but collects the receivers of pending sent invitations.
    /// </summary>
    public UserInfo[] GetInvitationsSent()
    {
        Dictionary<string, UserInfo> dictionary = new Dictionary<string, UserInfo>();
        foreach (KeyValuePair<long, InvitationDTO> kvp in invitationsSent)
        {
            if (!dictionary.ContainsKey(kvp.Value.dest_user.id))
            {
                dictionary.Add(kvp.Value.dest_user.id, kvp.Value.dest_user);
            }
        }
        return dictionary.Values.ToArray();
    }

    public UserInfo[] GetRecommendedFriends()
    {
        return recommendedFriends.Values.ToArray();
    }

    /// <summary>
    /// Adapter with the signature the request builder's failure handler expects; it ignores the
    /// reason details, raises the generic failure event and returns true to the request.
    /// </summary>
    bool HandleServerCallGenericFailure(IRequestInfo info, int reason, string description)
    {
        HandleGenericServerFailure();
        return true;
    }

    private void HandleGenericServerFailure()
    {
        if (onGenericServerCallFailure != null)
        {
            onGenericServerCallFailure();
        }
    }

    /// <summary>
    /// Chooses the lookup provider from the first pattern the text matches, tested in the order ID,
    /// email, name. A string that fits the ID pattern is therefore never searched as a username,
    /// even if it would fit the name pattern too.
    /// </summary>
    public void SearchFriendByText(string searchText)
    {
        EventBus.Instance.Send(new OnSocialEvent(SocialEventType.SearchForFriends));
        // Requires the whole string to be at least MIN_DIGITS_IN_ID (3) repetitions of the
        // character class in GlobalVars.CustomRegexVariableBBB; with 3, a two-character input
        // falls through to the other patterns.
        Regex GARLETOR_ID_REGEX = new Regex("^" + Lornetro.GlobalVars.CustomRegexVariableBBB + "{" + MIN_DIGITS_IN_ID + ",}$");
        Regex EMAIL_REGEX = new Regex(@"^[a-z\d]+([._-][a-z\d]+)*@([a-z\d]+(-[a-z\d]+)*\.)+[a-z]{2,4}$");
        // The lookahead limits the whole text to 1–25 characters; segments of letters and digits
        // may be joined by '_' or '-', each optionally followed by one space. "ab_cd" matches;
        // "_ab" and "ab cd" do not.
        Regex NAME_REGEX = new Regex(@"^(?=.{1,25}$)[A-Za-z0-9]+(?:[_\-][A-Za-z0-9]+ ?)*$");

        if (GARLETOR_ID_REGEX.IsMatch(searchText))
            SearchFriends(ExternalIdentityProvider.Roadhouse, searchText);
        else if (EMAIL_REGEX.IsMatch(searchText))
            SearchFriends(ExternalIdentityProvider.Email, searchText);
        else if (NAME_REGEX.IsMatch(searchText))
            SearchFriends(ExternalIdentityProvider.Username, searchText);
        else // Invalid search string
        {
            // Raising onSearchComplete with an empty array lets listeners handle bad input the
            // same way as a search that found nothing.
            searchResults = new UserInfo[0];

            if (onSearchComplete != null)
            {
                onSearchComplete();
            }
        }
    }

    /// <summary>
    /// Sends a single-entry ReportFriends lookup and projects each returned identity to its
    /// UserInfo; on failure only onGenericServerCallFailure fires, never onSearchComplete.
    /// </summary>
    private void SearchFriends(ExternalIdentityProvider provider, string substr)
    {
        ExternalIdentityLookup friend = new ExternalIdentityLookup
        {
            provider = provider,
            id = substr
        };
        IServiceRequest<UserInfoByExternalIdentityResponse> request = GameAccountManager.Instance.SocialClient.ReportFriends(new ExternalIdentityLookup[] { friend });
        request.WithFailureHandler(HandleServerCallGenericFailure)
               .WithSuccessHandler(
                   response =>
                   {
                       searchResults = response.externalIdentities
                                               .Select(i => i.userInfo)
                                               .ToArray();

                       if (onSearchComplete != null)
                       {
                           onSearchComplete();
                       }
                   })
               .Execute(120f);
    }

    /// <summary>
    /// Refuses with a popup once the player's trooperDeletes count reaches
    /// GlobalVars.MaxTrooperDeletes, and sends nothing when the user has no cached trooper
    /// relation. Local caches change only in HandleFriendRemoveSuccess, after the server confirms.
    /// </summary>
    public void RemoveTrooper(long userId)
    {
        int numberOfDeletes = BlackcombOnlineManager.Instance.Client.PlayerClient.Player.trooperDeletes;

        if (numberOfDeletes >= GlobalVars.MaxTrooperDeletes)
        {
            var PopupThree = ScreenManager.Instance.PushScreen<GenericPopupThree>(null);
            PopupThree.Fill("Please Wait", "You've already removed a trooper. It's going to take a little while to find all their stuff!", false, "Done", null, false);
            return;
        }

        long relationId = 0;
        // TryGetValue leaves relationId at 0 for an unknown user, and the next line treats 0 as
        // "no relation".
        trooperUserIdtoRelationId.TryGetValue(userId, out relationId);
        if (relationId == 0) return;
        EventBus.Instance.Send(new OnSocialEvent(SocialEventType.RemoveFriend));
        List<long> relationIds = new List<long>();
        relationIds.Add(relationId);

        BlackcombOnlineManager.Instance.Client.BlackcombRelationClient.RemoveRelation(relationIds.ToArray())
                                                                      .WithSuccessHandler((resp) =>
                                                                      {
                                                                          HandleFriendRemoveSuccess(resp);
                                                                      })
                                                                      .WithFailureHandler(HandleServerCallGenericFailure)
                                                                      .Execute(120f);
    }

    /// <summary>
    /// Walks removeResponses in step with resp.results, so results must have at least as many
    /// entries. An entry counts as removed only when its status is OK and its result text is
    /// "Trooper Free"; any other OK text raises the generic failure event, and non-OK entries raise
    /// nothing.
    /// </summary>
    private void HandleFriendRemoveSuccess(BlackcombRemoveRelationResponse resp)
    {
        var removeResponses = resp.removeResponses;
        if (removeResponses == null) return;
        for (int i = 0, n = removeResponses.Length; i < n; ++i)
        {
            long TRUST_FRIEND_RELATIONS_TYPE_ID = 3;
            long relationType = removeResponses[i].deletedRelation.relationType;
            RelationDTO relation = removeResponses[i].deletedRelation;

            if (removeResponses[i].responseStatus == RelationRemoveResponse.ResponseStatus.OK)
            {
                if (resp.results[i] == "Trooper Free")
                {
                    // Removes the relation from RelationManager's shared allRelations, so other
                    // readers of that dictionary see the removal too; GetRelationList creates the
                    // type's dictionary if it is missing.
                    GetRelationList(relationType).Remove(removeResponses[i].deletedRelation.id);

                    if (relationType == TRUST_FRIEND_RELATIONS_TYPE_ID)
                    {
                        RemoveTrooperRelationInfo(Convert.ToInt64(relation.dest_user.id));
                    }

                    if (onRemoveFriendSuccess != null)
                    {
                        onRemoveFriendSuccess();
                    }
                }
                else
                {
                    HandleGenericServerFailure();
                }
            }
        }
    }

    /// <summary>
    /// Returns the live inner dictionary for a relation type, creating an empty one and storing it
    /// in allRelations when absent, so callers can always Remove from the result.
    /// </summary>
    private Dictionary<long, RelationDTO> GetRelationList(long relationType)
    {
        Dictionary<long, RelationDTO> relationIdtoRelationDTO;

        if (!Singleton<RelationManager>.Instance.allRelations.TryGetValue(relationType, out relationIdtoRelationDTO))
        {
            relationIdtoRelationDTO = new Dictionary<long, RelationDTO>();
            Singleton<RelationManager>.Instance.allRelations[relationType] = relationIdtoRelationDTO;
        }

        return relationIdtoRelationDTO;
    }

    /// <summary>
    /// userId must be a numeric string; Convert.ToInt64 throws FormatException otherwise. The
    /// invitation is always sent as type 3.
    /// </summary>
    public void SendTrooperInvitation(string userId)
    {
        EventBus.Instance.Send(new OnSocialEvent(SocialEventType.RequestToAdd));
        Singleton<InvitationManager>.Instance.SendInvitation(Convert.ToInt64(userId), 3L);
    }

    /// <summary>
    /// Handles every send result from InvitationManager but reacts only to type 3; a result for
    /// another type returns before its status is checked, so it raises no event here.
    /// </summary>
    private void HandleInvitationSendSuccess(InvitationSendResponse response)
    {
        if (response == null) { return; }

        if (response.sentInvite.invitationType != 3L) { return; }
        if (response.responseStatus == InvitationSendResponse.ResponseStatus.OK)
        {
            invitationsSent.Add(response.sentInvite.id, response.sentInvite);

            if (onInvitationSentSuccess != null)
            {
                onInvitationSentSuccess();
            }
        }
        else
        {
            HandleGenericServerFailure();
        }
    }

    /// <summary>
    /// Creates a type 1 relation; the cache is updated only when RelationManager reports success to
    /// HandleFriendAddSuccess.
    /// </summary>
    public void AddGARLETORFriend(long userId)
    {
        Singleton<RelationManager>.Instance.AddRelation(userId, 1L);
    }

    /// <summary>
    /// Caches only the first entry of addedRelations, so a successful response must carry at least
    /// one relation, and its destination user must not already be in the garletor maps.
    /// </summary>
    private void HandleFriendAddSuccess(RelationAddResponse response)
    {
        if (response == null) { return; }

        if (response.responseStatus == RelationAddResponse.ResponseStatus.OK)
        {
            CacheGarletorRelationInfo(
                Convert.ToInt64(response.addedRelations[0].dest_user.id),
                response.addedRelations[0]);

            if (onAddFriendSuccess != null)
            {
                onAddFriendSuccess();
            }
        }
        else
        {
            HandleGenericServerFailure();
        }
    }

    /// <summary>
    /// friendId must match the receiver of a pending sent invitation; otherwise GetInvitationSent
    /// returns null and reading its id throws.
    /// </summary>
    public void CancelInvitation(string friendId)
    {
        InvitationDTO invitation = GetInvitationSent(friendId);
        Singleton<InvitationManager>.Instance.CancelInvitation(invitation.id);
    }

    /// <summary>
    /// Filters by type 3 like the send handler, then removes the cancelled invitation from
    /// invitationsSent before notifying listeners.
    /// </summary>
    private void HandleInvitationCancelSuccess(InvitationCancelResponse response)
    {
        if (response == null) { return; }

        if (response.canceled.invitationType != 3L) { return; }
        if (response.responseStatus == InvitationCancelResponse.ResponseStatus.OK)
        {
            invitationsSent.Remove(response.canceled.id);

            if (onCancelInvitationSuccess != null)
            {
                onCancelInvitationSuccess();
            }
        }
        else
        {
            HandleGenericServerFailure();
        }
    }

    /// <summary>
    /// Same precondition as CancelInvitation, but against received invitations matched by sender
    /// id.
    /// </summary>
    public void DeclineInvitation(string friendId)
    {
        InvitationDTO invitation = GetInvitationReceived(friendId);
        EventBus.Instance.Send(new OnSocialEvent(SocialEventType.RejectRequest));
        Singleton<InvitationManager>.Instance.RejectInvitation(invitation.id);
    }

    /// <summary>
    /// No type filter here; Remove on an id that is not in invitationsReceived does nothing, so
    /// results for other invitation types leave the cache unchanged.
    /// </summary>
    private void HandleInvitationDeclineSuccess(InvitationSetStatusResponse response)
    {
        if (response == null) { return; }

        if (response.responseStatus == InvitationSetStatusResponse.ResponseStatus.OK)
        {
            invitationsReceived.Remove(response.altered.id);

            if (onRejectInvitationSuccess != null)
            {
                onRejectInvitationSuccess();
            }
        }
        else
        {
            HandleGenericServerFailure();
        }
    }

    /// <summary>
    /// friendId must match the sender of a pending received invitation, or the lookup returns null
    /// and the next access throws.
    /// </summary>
    public void AcceptInvitation(string friendId)
    {
        InvitationDTO invitation = GetInvitationReceived(friendId);
        EventBus.Instance.Send(new OnSocialEvent(SocialEventType.AcceptRequest));
        Singleton<InvitationManager>.Instance.AcceptInvitation(invitation.id);
    }

    /// <summary>
    /// Moves the inviter into the trooper UserInfo map, so IsTrooper and HasTroopers report them at
    /// once. It also drops the same invitation id from invitationsSent if present.
    /// </summary>
    private void HandleInvitationAcceptSuccess(InvitationSetStatusResponse response)
    {
        if (response == null) { return; }

        if (response.responseStatus == InvitationSetStatusResponse.ResponseStatus.OK)
        {
            invitationsReceived.Remove(response.altered.id);
            long trooperUserId = Convert.ToInt64(response.altered.src_user.id);
            if (!trooperUserIdtoUserInfo.ContainsKey(trooperUserId))
            {
                trooperUserIdtoUserInfo.Add(trooperUserId, response.altered.src_user);
            }

            if (invitationsSent.ContainsKey(response.altered.id))
            {
                invitationsSent.Remove(response.altered.id);
            }

            if (onAcceptInvitationSuccess != null)
            {
                onAcceptInvitationSuccess();
            }
        }
        else
        {
            HandleGenericServerFailure();
        }
    }

    /// <summary>
    /// Rebuilds only the social-network cache from GameAccountManager.FriendsList, skipping ids
    /// already seen, and raises onRefreshFriendsSuccess. It shares that event with
    /// HandleFriendsRefreshSuccess, so listeners cannot tell which cache changed.
    /// </summary>
    public void RefreshSNFriends()
    {
        socialNetworkFriends.Clear();
        foreach (ExternalIdentityDTO i in GameAccountManager.Instance.FriendsList)
        {
            long userId = Convert.ToInt64(i.id);
            if (!socialNetworkFriends.ContainsKey(userId))
            {
                socialNetworkFriends.Add(userId, i);
            }
        }

        if (onRefreshFriendsSuccess != null)
        {
            onRefreshFriendsSuccess();
        }
    }

    /// <summary>
    /// Uses the response only to check for null; the caches are rebuilt from
    /// RelationManager.allRelations, which that manager is expected to have updated already.
    /// </summary>
    private void HandleFriendsRefreshSuccess(RelationGetAllTypeResponse response)
    {
        if (response == null) { return; }

        ClearGarletorRelationInfoCache();
        ClearTrooperRelationInfoCache();

        Dictionary<long, RelationDTO> trooperRelations;
        if (Singleton<RelationManager>.Instance.allRelations.TryGetValue(3L, out trooperRelations))
        {
            foreach (KeyValuePair<long, RelationDTO> k in trooperRelations)
            {
                CacheTrooperRelationInfo(Convert.ToInt64(k.Value.dest_user.id), k.Value);
            }
        }

        Dictionary<long, RelationDTO> garletorRelations;
        if (Singleton<RelationManager>.Instance.allRelations.TryGetValue(1L, out garletorRelations))
        {
            foreach (KeyValuePair<long, RelationDTO> k in garletorRelations)
            {
                CacheGarletorRelationInfo(Convert.ToInt64(k.Value.dest_user.id), k.Value);
            }
        }

        if (onRefreshFriendsSuccess != null)
        {
            onRefreshFriendsSuccess();
        }
    }

    /// <summary>
    /// The caller only starts the request; the filtered list arrives through
    /// RecommendFriendsFromLeaderboardSuccess and onUpdateRecommendedFriendsSuccess.
    /// </summary>
    public void RecommendFriendsFromLeaderboard()
    {
        BlackcombOnlineManager.Instance.Client.BlackcombRelationClient
                                                .GetRecommendFriends()
                                                .WithSuccessHandler(RecommendFriendsFromLeaderboardSuccess)
                                                .WithFailureHandler(HandleServerCallGenericFailure)
                                                .Execute(120f);
    }

    /// <summary>
    /// Filters the server's ordered list in a single pass, keeping order and stopping at
    /// GlobalVars.RecommendedListMax. A user goes straight in when recently active, within the
    /// level window and using a different character unit number. Users who pass the same checks but
    /// share the player's unit number wait in playerDidntShowCharacter and only fill leftover slots
    /// afterwards.
    /// </summary>
    private void RecommendFriendsFromLeaderboardSuccess(BlackcombRecommendedFriendsResponse resp)
    {
        recommendedFriends.Clear();

        // An empty list still raises the update event, so listeners see the recommendations
        // cleared.
        if (resp.recommendedUserList.Count < 1)
        {
            if (onUpdateRecommendedFriendsSuccess != null)
            {
                onUpdateRecommendedFriendsSuccess();
            }
            return;
        }

        List<UserInfo> orderedUserInfos = resp.recommendedUserList;
        blackcomb.common.services.players.BlackcombPlayerDTO playerDTO = BlackcombOnlineManager.Instance.Client.PlayerClient.Player;
        DateTime currentServerDateTime = BlackcombOnlineManager.Instance.Client.ServerDateTimeProvider.ProjectedServerTime.Value;
        // The TimeSpan constructor's first argument is days, so a limit of 7 means users last seen
        // more than seven days before the projected server time are skipped.
        TimeSpan lastSeenLimit = new TimeSpan(GlobalVars.RecommendedLastPlayedLimit, 0, 0, 0);
        // Get our cached information about our character and their unit number.
        int characterItemDefId = (int)BlackcombOnlineManager.Instance.Client.ItemTxClient.GetItemInstanceFromSlotSequence(1L, playerDTO.repCharacterSequence).itemDef_id;
        SimCharacterDefinition characterDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, characterItemDefId) as SimCharacterDefinition;

        List<UserInfo> playerDidntShowCharacter = new List<UserInfo>();
        foreach (UserInfo userInfo in orderedUserInfos)
        {
            if (recommendedFriends.Count >= GlobalVars.RecommendedListMax)
            {
                break;
            }
            if (BlackcombOnlineManager.Instance.LoginUserId == userInfo.id)
            {
                continue;
            }
            if (String.IsNullOrEmpty(userInfo.username))
            {
                continue;
            }

            // Don't recommend if we already have a relationship with them.
            long friendUserId = Convert.ToInt64(userInfo.id);
            // Existing social-network friends and anyone with a trooper relation id are excluded,
            // so these users never appear in either the main list or the fill-up list.
            if (socialNetworkFriends.ContainsKey(friendUserId) ||
                trooperUserIdtoRelationId.ContainsKey(friendUserId))
            {
                continue;
            }

            // Do further filtering based on some meta data.
            var meta = userInfo.meta;
            if (meta == null || !meta.ContainsKey(BlackcombCommonConstants.META_LAST_PLAYED_KEY)) { continue; }
            if (!meta.ContainsKey(BlackcombCommonConstants.META_LEVEL_KEY)) { continue; }

            // Don't recommend if they haven't played the game recently.
            DateTime lastPlayed;
            // Only a last-played value that parses is added to the fallback list. A value that
            // fails to parse does not skip the user: they can still be recommended directly, but
            // never through the fill-up pass.
            if (DateTime.TryParse(meta[BlackcombCommonConstants.META_LAST_PLAYED_KEY], out lastPlayed))
            {
                if ((currentServerDateTime.Subtract(lastPlayed) > lastSeenLimit))
                {
                    continue;
                }
                playerDidntShowCharacter.Add(userInfo);
            }

            // Don't recommend if they are too high/low level.
            string level;
            if (!meta.TryGetValue(BlackcombCommonConstants.META_LEVEL_KEY, out level)) { continue; }
            // Inclusive window around the player's level: level 10 with a limit of 2 gives
            // Range(8, 5), which is 8 through 12. Math.Max keeps the count at zero if the window
            // is empty, and Convert.ToInt32 throws on non-numeric level text.
            int minLevel = (int)playerDTO.level - GlobalVars.RecommendedLevelLimit;
            int maxLevel = (int)playerDTO.level + GlobalVars.RecommendedLevelLimit;
            if (!Enumerable.Range(minLevel, Math.Max(0, maxLevel - minLevel + 1)).Contains(Convert.ToInt32(level))) { playerDidntShowCharacter.Remove(userInfo); continue; }
            int trooperCharItemDefId = (int)RemoteInventoryTools.GetRepCharItemDataProvider(userInfo).ItemDef_Id;
            SimCharacterDefinition trooperCharDefinition = GameLoader.DataManager.GetTunableObjectOfType(SimDataTypes.Characters, trooperCharItemDefId) as SimCharacterDefinition;

            // Users with the same character unit number are left for the fill-up pass.
            if (characterDefinition.unitNumber == trooperCharDefinition.unitNumber) { continue; }
            playerDidntShowCharacter.Remove(userInfo);

            // Insert the recommendable user into the dictionary.
            recommendedFriends[friendUserId] = userInfo;
        }

        // Fill up with other players if we don't have enough friends.
        if (recommendedFriends.Count < GlobalVars.RecommendedListMax)
        {
            // Fill-up candidates are added in server order until the cap is reached; the indexer
            // overwrites rather than throwing if an id is already present.
            foreach (UserInfo userInfo in playerDidntShowCharacter)
            {
                if (recommendedFriends.Count == GlobalVars.RecommendedListMax)
                {
                    break;
                }
                recommendedFriends[Convert.ToInt64(userInfo.id)] = userInfo;
            }
        }

        if (onUpdateRecommendedFriendsSuccess != null)
        {
            onUpdateRecommendedFriendsSuccess();
        }
    }

    /// <summary>
    /// Adds or overwrites trooper UserInfo entries by id; the relation-id map is not touched, so
    /// this does not change which users RemoveTrooper can act on.
    /// </summary>
    public void UpdateUserInfoCache(UserInfo[] userInfos)
    {
        if (userInfos != null)
        {
            foreach (UserInfo userInfo in userInfos)
            {
                trooperUserIdtoUserInfo[Convert.ToInt64(userInfo.id)] = userInfo;
            }
        }
    }

    /// <summary>
    /// Replaces a tracked trooper's cached UserInfo only when the character-slot meta from the
    /// inspect response hashes differently from the cached one. Untracked users, and entries where
    /// either side lacks that meta, are left alone.
    /// </summary>
    public void HandleTrooperUpdateSuccess(BlackcombRemoteInspectResponse resp)
    {
        UserInfo cachedInfo = null;
        trooperUserIdtoUserInfo.TryGetValue(resp.remoteUserId, out cachedInfo);

        // Don't need to do anything if we aren't already tracking a trooper.
        // Handle them separately if this comes up as a performance issue.
        if (cachedInfo == null) return;

        string cachedInfoOutfitMeta = null;
        cachedInfo.meta.TryGetValue(Lornetro.Inventory.SlotTypeDefinitions.CHARACTER_SLOT, out cachedInfoOutfitMeta);
        if (cachedInfoOutfitMeta == null) return;

        string serverInfoOutfitMeta = null;
        resp.remoteUserInfo.meta.TryGetValue(Lornetro.Inventory.SlotTypeDefinitions.CHARACTER_SLOT, out serverInfoOutfitMeta);
        if (serverInfoOutfitMeta == null) return;

        // If the local outfit XXHash differs then pull new information.
        if (BlackcombXxHashEx.Hash(cachedInfoOutfitMeta) != BlackcombXxHashEx.Hash(serverInfoOutfitMeta))
        {
            trooperUserIdtoUserInfo[resp.remoteUserId] = resp.remoteUserInfo;
        }
    }

    /// <summary>
    /// Writes into RelationManager's shared type 3 dictionary; the indexers throw
    /// KeyNotFoundException if that type or the relation id is absent.
    /// </summary>
    public void UpdateRelationMeta(long relationId, string meta)
    {
        Dictionary<long, RelationDTO> trooperRelations = Singleton<RelationManager>.Instance.allRelations[3L];
        trooperRelations[relationId].meta = meta;
    }

    public void UpdateRelationMetas(RelationDTO[] updatedRelations)
    {
        if (updatedRelations == null) return;
        foreach (RelationDTO relation in updatedRelations)
        {
            UpdateRelationMeta(relation.id, relation.meta);
        }
    }

    /// <summary>
    /// Results come back through HandleInvitationsRefreshSuccess, which rebuilds both invitation
    /// maps.
    /// </summary>
    public void RefreshInvitations()
    {
        Singleton<InvitationManager>.Instance.RefreshAllInvitations();
    }

    /// <summary>
    /// Ignores the response body and re-reads InvitationManager.allInvitations, clearing first
    /// because CacheInvitations uses Add.
    /// </summary>
    private void HandleInvitationsRefreshSuccess(InvitationGetResponse response)
    {
        invitationsReceived.Clear();
        invitationsSent.Clear();
        CacheInvitations();

        if (onRefreshInvitationsSuccess != null)
        {
            onRefreshInvitationsSuccess();
        }
    }

    /// <summary>
    /// Linear scan comparing the receiver's id string exactly; ids are not normalised, so "042"
    /// does not match "42".
    /// </summary>
    public bool IsInviteSent(string userId)
    {
        foreach (KeyValuePair<long, InvitationDTO> kvp in invitationsSent)
        {
            if (kvp.Value.dest_user.id == userId)
            {
                return true;
            }
        }
        return false;
    }

    public bool IsInviteReceived(string userId)
    {
        foreach (KeyValuePair<long, InvitationDTO> kvp in invitationsReceived)
        {
            if (kvp.Value.src_user.id == userId)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Convert.ToInt64 returns 0 for a null string and throws FormatException for non-numeric text.
    /// </summary>
    public bool IsTrooper(string userId)
    {
        long convertToLong = Convert.ToInt64(userId);
        return trooperUserIdtoUserInfo.ContainsKey(convertToLong);
    }

    /// <summary>
    /// Checks only socialNetworkFriends and does not test whether the Facebook wrapper is linked,
    /// unlike GetAllSocialNetworkFriends.
    /// </summary>
    public bool IsFbFriend(string id)
    {
        foreach (KeyValuePair<long, ExternalIdentityDTO> kvp in socialNetworkFriends)
        {
            if (kvp.Value.userInfo.id == id)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Pending sent invitations count against the cap together with current troopers, so with a cap
    /// of 5, three troopers and two pending invites already make the list full.
    /// </summary>
    public bool IsFull()
    {
        int currentNum = trooperUserIdtoUserInfo.Count + invitationsSent.Count;
        return GetMaxTrooperNum() <= currentNum;
    }

    /// <summary>
    /// Reads the growth curve stored fourth among the PlayerRankData tunables and indexes its Data
    /// by player level minus one, so level 1 reads Data[0].
    /// </summary>
    public int GetMaxTrooperNum()
    {
        SimGrowthCurveDefinition growthCurve = BlackcombOnlineManager.Instance.Client.InventoryClient.SimDataManager.GetAllTunableObjectsOfType(SimDataTypes.PlayerRankData)[3] as SimGrowthCurveDefinition;
        return growthCurve.Data[BlackcombOnlineManager.Instance.Client.PlayerClient.Player.level - 1];
    }

    /// <summary>
    /// Returns the first pending received invitation whose sender id matches, or null when none
    /// does.
    /// </summary>
    public InvitationDTO GetInvitationReceived(string friendId)
    {
        foreach (KeyValuePair<long, InvitationDTO> kvp in invitationsReceived)
        {
            if (kvp.Value.src_user.id == friendId)
            {
                return kvp.Value;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first pending sent invitation whose receiver id matches, or null when none does.
    /// </summary>
    public InvitationDTO GetInvitationSent(string friendId)
    {
        foreach (KeyValuePair<long, InvitationDTO> kvp in invitationsSent)
        {
            if (kvp.Value.dest_user.id == friendId)
            {
                return kvp.Value;
            }
        }

        return null;
    }
}
