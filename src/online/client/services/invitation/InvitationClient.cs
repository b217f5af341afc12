/*
 * Keeps a client-side invitation cache and forwards server results to registered output handlers.
 * Push callbacks (received, removed, limit changed) write straight into InvitationCache.
 * RefreshAll, Send, Cancel and SetStatus build post requests whose success handlers update the
 * cache from the response and, where the response carries handler output, route it by invitation
 * type name. The handler map is only filled by AddInvitationOutputHandler, so outputs for a type
 * dispatched before its handler is added are only logged as warnings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using online.client.bootstrap;
using online.client.cache;
using online.common.services.invitation;

namespace online.client.services.invitation
{

    public class InvitationClient : AbstractServiceClient, IInvitationClient
    {

        /// <summary>
        /// All cached invitations, limits and cache hashes live here; every read method below
        /// delegates to it.
        /// </summary>
        private readonly InvitationCache invitationCache;

        /// <summary>
        /// Handlers per invitation type name. A list is kept so several handlers can share a type,
        /// and adding the same handler twice makes it run twice per output.
        /// </summary>
        private Dictionary<String, List<IInvitationOutputHandler>> _invitationOutputHandlersByInvitationTypeName =
                new Dictionary<string, List<IInvitationOutputHandler>>();

        public InvitationClient(RequestFactory requestFactory, ClientCache persistentCache = null) : base(
                requestFactory)
        {
            // The base class's Logger is handed to the cache; persistentCache may be left null.
            invitationCache = new InvitationCache(persistentCache, Logger);
        }

        public void OnInvitationReceived(InvitationDTO invitation)
        {
            invitationCache.AddOrUpdate(invitation);
        }

        public void OnInvitationRemoved(InvitationDTO invitation)
        {
            invitationCache.Remove(invitation);
        }

        public InvitationDTO[] GetInvitations(long invitationTypeId)
        {
            return invitationCache.GetInvitations(invitationTypeId);
        }

        public long GetInvitationLimit(long invitationTypeId)
        {
            return invitationCache.GetInvitationLimit(invitationTypeId);
        }

        public Dictionary<long, Dictionary<long, InvitationDTO>> GetAllInvitations()
        {
            return invitationCache.Invitations;
        }

        public InvitationDTO GetInvitation(long invitationId)
        {
            return invitationCache.GetInvitation(invitationId);
        }

        public void OnInvitationLimitChanged(long invitationTypeId, long limit)
        {
            invitationCache.UpdateLimit(invitationTypeId, limit);
        }

        /// <summary>
        /// Feeds an already obtained get response through the same path as RefreshAll's success
        /// handler, so the cache is seeded and outputs dispatched without a new request.
        /// </summary>
        public void Start(InvitationGetResponse response)
        {
            if (response.responseStatus == InvitationResponseStatus.Success)
            {
                HandleGetResponse(response);
            }
            else
            {
                Logger.Error("data is error, response:");
            }
        }

        /// <summary>
        /// Kept only as a forwarder, so callers get exactly RefreshAll's request.
        /// </summary>
        [Obsolete("Use RefreshAll instead. To be removed.")]
        public IServiceRequest<InvitationGetResponse> Get()
        {
            return RefreshAll();
        }

        public IServiceRequest<InvitationGetResponse> RefreshAll()
        {
            // The cache's current hashes travel with the request; the hashes in the reply are
            // stored by invitationCache.Start.
            var invitationGetRequest = new InvitationGetRequest {cacheHashes = invitationCache.GetCacheHashes()};
            return CreatePostServiceRequest<InvitationGetRequest, InvitationGetResponse>()
                    .WithPostBody(invitationGetRequest)
                    .WithSuccessHandler(HandleGetResponse);
        }

        private void HandleGetResponse(InvitationGetResponse response)
        {
            // On success the cache is seeded before outputs are dispatched, so handlers running
            // during dispatch already see the new cache contents.
            if (response.responseStatus == InvitationResponseStatus.Success)
            {
                invitationCache.Start(response.invites,
                        response.invitationLimits.ToDictionary(x => x.invitationType, x => x.max),
                        response.cacheHashes
                );
                DispatchGetInvitationOutputs(response);
            }
            else
            {
                Logger.Error("data is error, response:");
            }
        }

        public IServiceRequest<InvitationSendResponse> Send(long destUserId, long invitationTypeId)
        {
            var ifRequest = new InvitationSendRequest
            {
                dest_user_id = destUserId,
                invitationType_id = invitationTypeId
            };
            // The limit check uses only local cache state, so it is only as current as the last
            // refresh or push.
            var invitationTypeIdLimit = GetInvitationLimit(invitationTypeId);
            var pendingInvitationsCount =
                GetInvitations(invitationTypeId).Where(x => x.status == InvitationStatus.Pending).Count();
            // Example: limit 3 with 3 pending invitations of that type gives 3 >= 3, so nothing is
            // posted. A limit of 0 always overflows, because the count is never negative.
            if (pendingInvitationsCount >= invitationTypeIdLimit)
            {
                // Rather than a post request, the caller gets a MockServiceRequest loaded through
                // WithMockSuccess with a Failure_InvitationOverflow response, so it handles the
                // overflow through the same success path as a server reply.
                return new MockServiceRequest<InvitationSendRequest, InvitationSendResponse>().WithMockSuccess(
                        new InvitationSendResponse
                        {
                            debug = string.Format("Invitation limit {0} to: Pending {1},  Limit: {2}",
                                    invitationTypeId,
                                    pendingInvitationsCount,
                                    invitationTypeIdLimit),
                            responseStatus = InvitationResponseStatus.Failure_InvitationOverflow
                        }
                );
            }

            return CreatePostServiceRequest<InvitationSendRequest, InvitationSendResponse>()
                    .WithPostBody(ifRequest)
                    .WithSuccessHandler(HandleSendResponse);
        }

        public IServiceRequest<InvitationCancelResponse> Cancel(long invitationId)
        {
            var icRequest = new InvitationCancelRequest() {id = invitationId};
            // Two success handlers are registered in order: the cache is updated with the canceled
            // invitation, then its handler output is dispatched.
            return CreatePostServiceRequest<InvitationCancelRequest, InvitationCancelResponse>()
                    .WithPostBody(icRequest)
                    .WithSuccessHandler(HandleCancelResponse)
                    .WithSuccessHandler(DispatchInvitationOutputs);
        }

        public IServiceRequest<InvitationSetStatusResponse> SetStatus(long invitationId, InvitationStatus status)
        {
            var iaRequest = new InvitationSetStatusRequest {id = invitationId, status = status};
            // As with Cancel, the cache handler is registered before the output dispatcher.
            return CreatePostServiceRequest<InvitationSetStatusRequest, InvitationSetStatusResponse>()
                    .WithPostBody(iaRequest)
                    .WithSuccessHandler(HandleSetStatusResponse)
                    .WithSuccessHandler(DispatchSetStatusInvitationOutputs);
        }

        public InvitationDTO[] GetInvitationsHandledBy(IInvitationOutputHandler invitationOutputHandler)
        {
            var list = new List<InvitationDTO>();

            // First collects every type name the handler was registered under; a set removes
            // duplicates.
            var invitationTypeNames = new HashSet<string>();
            foreach (var entry in _invitationOutputHandlersByInvitationTypeName)
            {
                if (entry.Value.Contains(invitationOutputHandler))
                {
                    invitationTypeNames.Add(entry.Key);
                }
            }

            foreach (var kvp in invitationCache.Invitations)
            {
                // Empty groups are skipped because First would throw on them.
                if (kvp.Value.Count == 0)
                {
                    continue;
                }

                // Only the first entry of each group is checked, so the whole group is included or
                // skipped according to that entry's invitationTypeName.
                var inv = kvp.Value.First();
                if (invitationTypeNames.Contains(inv.Value.invitationTypeName))
                {
                    list.AddRange(kvp.Value.Select(x => x.Value));
                }
            }

            return list.ToArray();
        }

        public void AddInvitationOutputHandler(string invitationTypeName, IInvitationOutputHandler outcomeHandler)
        {
            if (!_invitationOutputHandlersByInvitationTypeName.ContainsKey(invitationTypeName))
            {
                _invitationOutputHandlersByInvitationTypeName[invitationTypeName] = new List<IInvitationOutputHandler>();
            }

            _invitationOutputHandlersByInvitationTypeName[invitationTypeName].Add(outcomeHandler);
        }

        /// <summary>
        /// Looks up the output's invitation in the given map, then calls every handler registered
        /// for that invitation's type name. A missing invitation or a missing handler list only
        /// logs a warning; no exception is raised.
        /// </summary>
        private void DispatchInvitationOutput(InvitationHandlerOutput invitationHandlerOutput,
                Dictionary<long, InvitationDTO> invitationDTOsById)
        {
            InvitationDTO invitationDTO;
            if (invitationDTOsById.TryGetValue(invitationHandlerOutput.invitationId, out invitationDTO))
            {
                List<IInvitationOutputHandler> invitationOutputHandlers;
                if (_invitationOutputHandlersByInvitationTypeName.TryGetValue(invitationDTO.invitationTypeName,
                        out invitationOutputHandlers))
                {
                    foreach (var invitationOutputHandler in invitationOutputHandlers)
                    {
                        invitationOutputHandler.HandleInvitationOutput(invitationHandlerOutput.output);
                    }
                }
                else
                {
                    Logger.WarnFormat(
                            "Could not find IInvitationOutputHandler for invitationDTO with invitationTypeName={0}",
                            invitationDTO.invitationTypeName);
                }
            }
            else
            {
                Logger.WarnFormat("Could not find an invitation for the invitationHandlerOutput.invitationId={0}",
                        invitationHandlerOutput.invitationId);
            }
        }

        private void DispatchGetInvitationOutputs(InvitationGetResponse invitationGetResponse)
        {
            // A null or empty output array leaves nothing to dispatch, so the invites dictionary
            // is not built.
            if (invitationGetResponse.invitationHandlerOutputs == null ||
                invitationGetResponse.invitationHandlerOutputs.Length == 0)
            {
                return;
            }

            // Only outputs whose invitationId is among this response's invites can be matched;
            // ToDictionary throws on duplicate invitation ids.
            var invitationDTOsById = invitationGetResponse.invites.ToDictionary(x => x.id, x => x);

            foreach (var invitationHandlerOutput in invitationGetResponse.invitationHandlerOutputs)
            {
                DispatchInvitationOutput(invitationHandlerOutput, invitationDTOsById);
            }
        }

        private void HandleCancelResponse(InvitationCancelResponse response)
        {
            if (response.responseStatus == InvitationResponseStatus.Success)
            {
                // The canceled invitation is updated in the cache, not removed, so it stays
                // readable afterwards.
                invitationCache.AddOrUpdate(new[] {response.canceled});
            }
            else
            {
                Logger.Error("data is error, response:");
            }
        }

        private void DispatchInvitationOutputs(InvitationCancelResponse invitationCancelResponse)
        {
            if (invitationCancelResponse.invitationHandlerOutput == null)
            {
                return;
            }

            // A one-entry map lets the shared dispatcher match the output only against the
            // canceled invitation.
            var invitationDTOsById = new Dictionary<long, InvitationDTO>
            {
                {invitationCancelResponse.canceled.id, invitationCancelResponse.canceled}
            };
            DispatchInvitationOutput(invitationCancelResponse.invitationHandlerOutput, invitationDTOsById);
        }

        private void HandleSetStatusResponse(InvitationSetStatusResponse response)
        {
            if (response.responseStatus == InvitationResponseStatus.Success)
            {
                // The altered invitation is removed from the cache, unlike cancel, which keeps it.
                invitationCache.Remove(new[] {response.altered});
            }
            else
            {
                Logger.Error("data is error, response:");
            }
        }

        private void DispatchSetStatusInvitationOutputs(InvitationSetStatusResponse invitationSetStatusResponse)
        {
            if (invitationSetStatusResponse.invitationHandlerOutput == null)
            {
                return;
            }

            // A one-entry map of the altered invitation, for the same matching as the cancel path.
            var invitationDTOsById = new Dictionary<long, InvitationDTO>
            {
                {invitationSetStatusResponse.altered.id, invitationSetStatusResponse.altered}
            };
            DispatchInvitationOutput(invitationSetStatusResponse.invitationHandlerOutput, invitationDTOsById);
        }

        private void HandleSendResponse(InvitationSendResponse response)
        {
            if (response.responseStatus == InvitationResponseStatus.Success)
            {
                // A successful send adds the returned invitation to the cache, which raises the
                // pending count used by the next Send limit check.
                invitationCache.AddOrUpdate(new[] {response.sentInvite});
            }
            else
            {
                Logger.Error("data is error, response:");
            }
        }
    }
}
