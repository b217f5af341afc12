/*
 * Gifting actions (collect, ignore, collect-and-gift-back, answer a request, send a gift or gift
 * card) are queued as numbered commands and later sent together in one batch request.
 * GiftingController owns a gifting client and an EndpointEventCache. The Queue methods add
 * commands to the cache, and ExecutePendingCommands turns the queue into arrays, clears it and
 * sends the batch. On success, gift instances the server reports as handled are removed from
 * AllGiftInfo. GiftingInfo builds item wrappers from the client's cache when LoadInfo runs, so
 * Start or Refresh must fill that cache first. Tick can send the batch on a timer when a positive
 * limit is given.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

using online.client.bootstrap;
using online.client.services.gifting;

using IGiftingClient = online.client.services.gifting.IGiftingClient;

using TalviNia.Gifting;

using online.client.services.itemtx;
using online.client.services.gifting;

using online.common.services.gifting;

using DTOs = online.common;

namespace TalviNia.Gifting
{
    public class GiftingController : IGiftingController
    {
        /// <summary>
        /// Created in the constructor and shared with GiftingInfo, which reads its Cache on each
        /// LoadInfo.
        /// </summary>
        readonly IGiftingClient _client;

        /// <summary>
        /// Holds queued commands by id until ExecutePendingCommands or ClearPendingCommands empties
        /// it.
        /// </summary>
        readonly EndpointEventCache _endpointEvents = new EndpointEventCache();

        /// <summary>
        /// Seconds between automatic sends in Tick; zero or a negative value turns auto-execution
        /// off.
        /// </summary>
        readonly float _autoExecuteTimeLimit = 0f;

        float _autoExecuteTimer = 0f;

        /// <summary>
        /// itemTxClient may be null and is passed on as is. GiftingInfo keeps references to the tag
        /// and definition dictionaries the client cache holds at this moment.
        /// </summary>
        public GiftingController(RequestFactory requestFactory, ItemTxClient itemTxClient = null, float eventAutoExecuteTimer = 0f)
        {
            _client = new GiftingClient(requestFactory, itemTxClient);

            _autoExecuteTimeLimit = eventAutoExecuteTimer;

            AllGiftInfo = new GiftingInfo(_client);
        }

        #region IGiftingController implementation

        /// <summary>
        /// Start(resp) replaces this object, so a caller holding the old reference keeps the old
        /// item dictionaries.
        /// </summary>
        public IGiftingInfo AllGiftInfo { get; private set; }

        /// <summary>
        /// Returns the cache's live dictionary, not a copy, so removing an entry here cancels that
        /// command just as CancelCommand does.
        /// </summary>
        public IDictionary<int, IGiftingCommand> PendingCommands 
        { get { return _endpointEvents.CommandQueue; } }

        /// <summary>
        /// On success, items are loaded into the existing AllGiftInfo before onUpdate runs, so the
        /// callback sees them. Either callback may be null.
        /// </summary>
        public void Start (Action<IGiftingInfo> onUpdate, Func<IRequestInfo, int, string, bool> onFailure)
        {
            _client.StartSystem()
                .WithFailureHandler((failedRequest, reason, description) => {
	                    // The result of onFailure is discarded, and the handler returns false in
	                    // every case.
	                    if (onFailure != null) onFailure(failedRequest, reason, description);
	                return false;})
                .WithSuccessHandler((StartGiftingSystemResponse resp) => {
                    AllGiftInfo.LoadInfo();
                    if (onUpdate != null) onUpdate(AllGiftInfo);
                }).Execute(120f);
        }

        /// <summary>
        /// Applies a start response obtained elsewhere. After the cache update, a fresh GiftingInfo
        /// replaces the old one, so all earlier items and their Command links are dropped before
        /// LoadInfo rebuilds them.
        /// </summary>
        public void Start(online.common.services.gifting.StartGiftingSystemResponse resp)
        {
            _client.UpdateCache(resp);
            AllGiftInfo = new GiftingInfo(_client);
            AllGiftInfo.LoadInfo();
        }

        /// <summary>
        /// Keeps the current AllGiftInfo. LoadInfo only adds new instance ids and clears Command on
        /// existing ones, so items that have left the cache stay in GiftItems.
        /// </summary>
        public void Refresh(DTOs.services.gifting.RefreshGiftingSystemResponse resp)
        {
            _client.UpdateCache(resp);
            AllGiftInfo.LoadInfo();
        }

        /// <summary>
        /// No failure handler is attached; on success the items are reloaded from the client cache.
        /// </summary>
        public void Refresh()
        {
            _client.RefreshGiftingSystem()
                .WithSuccessHandler((RefreshGiftingSystemResponse resp) => {
                    AllGiftInfo.LoadInfo();
                }).Execute(120f);
        }

        /// <summary>
        /// Returns the new command id, or -1 when gift is null.
        /// </summary>
        public int QueueCollectGift (IGiftItem gift)
        {
            return _endpointEvents.QueueCollectGift(gift);
        }

        /// <summary>
        /// Sends back the gift's selected gift-back definition to the original sender.
        /// SelectedGiftBackIndex must be inside GiftBacks or the indexer throws. Unlike the other
        /// item-based queue methods, this never sets gift.Command and never returns -1.
        /// </summary>
        public int QueueCollectAndGiftBack(IGiftItem gift, string message, string meta)
        {
            var giftBackDef = gift.GiftBacks[gift.SelectedGiftBackIndex];
            return _endpointEvents.QueueCollectAndGiftBack(gift.Gift.id, giftBackDef, gift.Gift.sender_user_id, false, message, meta);
        }

        /// <summary>
        /// Returns -1 when the request is null or already has a pending command.
        /// </summary>
        public int QueueRespondToGiftRequest(IGiftItem giftRequest, string message, string meta)
        {
            return _endpointEvents.QueueRespondToGiftRequest(giftRequest, message, meta);
        }

        /// <summary>
        /// Gift and gift-card sends are not tied to an item, so no item's Command shows them.
        /// </summary>
        public int QueueSendGift(long giftDefId, long toUserId, bool isRequest, string message, string meta)
        {
            return _endpointEvents.QueueSendGift(giftDefId, toUserId, isRequest, message, meta);
        }

        public int QueueUseGiftCard(long toUserId, long giftCardId, string message, string meta)
        {
            return _endpointEvents.QueueUseGiftCard(toUserId, giftCardId, message, meta);
        }

        public int QueueIgnoreGift(IGiftItem gift)
        {
            return _endpointEvents.QueueIgnoreGift(gift);
        }

        /// <summary>
        /// The timer keeps growing even when auto-execution is off. With a limit of 2 and a delta
        /// of 0.5, the fourth call reaches 2.0, sends the batch and resets to 0. The reset happens
        /// even when the queue is empty and nothing is sent.
        /// </summary>
        public void Tick (float delta)
        {
            _autoExecuteTimer += delta;
            
            if (_autoExecuteTimer >= _autoExecuteTimeLimit && _autoExecuteTimeLimit > 0f)
            {
                ExecutePendingCommands();
                _autoExecuteTimer = 0f;
            }
        }

        /// <summary>
        /// Removes by id only. An unknown id does nothing. An item whose Command points to this
        /// command keeps that link until LoadInfo clears it.
        /// </summary>
        public void CancelCommand(int commandId)
        {
            _endpointEvents.CommandQueue.Remove(commandId);
        }

        /// <summary>
        /// Each command type becomes one or more arrays for a single batch call. Distinct drops
        /// repeated instance ids, so two queued collects for instance 42 send 42 only once.
        /// </summary>
        public void ExecutePendingCommands()
        {
            // Ignore empty queues
            if (_endpointEvents.IsEmpty()) return;

            // Every array is built before the queue is cleared, because ClearPendingCommands
            // empties this same dictionary.
            var collectGifts                = _endpointEvents.CommandQueue.Values
                                                .OfType<CollectGiftCommand>()
                                                .Select(g => g.GiftInstanceID).Distinct().ToArray();

            var ignoreGiftInstanceIds       = _endpointEvents.CommandQueue.Values
                                                .OfType<IgnoreGiftCommand>()
                                                .Select(g => g.GiftInstanceID).Distinct().ToArray();

            var collectGiftBackInstanceIds  = _endpointEvents.CommandQueue.Values
                                                .OfType<CollectAndGiftBackCommand>()
                                                .Select(g => g.CollectGiftInstanceID).Distinct().ToArray();

            // Gift-backs go out as ordinary gifts with isRequest false, alongside the collect ids
            // above.
            var giftBacks                   = _endpointEvents.CommandQueue.Values
                                                .OfType<CollectAndGiftBackCommand>()
                                                .Select(g => new SendGiftDTO() { 
                                                                                 giftDef_id = g.SendGiftDefID, 
                                                                                 to_user_id = g.ToUserId, 
                                                                                 isRequest = false,
                                                                                 message = g.Message,
                                                                                 meta = g.Meta
                                                                                }).Distinct().ToArray();

            var respondGiftRequests         = _endpointEvents.CommandQueue.Values
                                                .OfType<RespondToGiftRequestCommand>()
                                                .Select(g => g.GiftInstanceID).Distinct().ToArray();

            // Answering a request sends the requested definition to the requester as a normal
            // gift, with isRequest false.
            var giftRequests                = _endpointEvents.CommandQueue.Values
                                                .OfType<RespondToGiftRequestCommand>()
                                                .Select(g => new SendGiftDTO() { 
                                                                                 giftDef_id = g.GiftDefId, 
                                                                                 to_user_id = g.ToUserId, 
                                                                                 isRequest = false,
                                                                                 message = g.Message,
                                                                                 meta = g.Meta
                                                                               }).Distinct().ToArray();

            var giftDatas                   = _endpointEvents.CommandQueue.Values
                                                .OfType<SendGiftCommand>()
                                                .Select(g => new SendGiftDTO() { 
                                                                                 giftDef_id = g.GiftDefId, 
                                                                                 to_user_id = g.ToUserId, 
                                                                                 isRequest = g.IsRequest,
                                                                                 message = g.Message,
                                                                                 meta = g.Meta
                                                                               }).Distinct().ToArray();

            var giftCardDatas               = _endpointEvents.CommandQueue.Values
                                                .OfType<SendGiftCardCommand>()
                                                .Select(g => new SendGiftCardDTO() { 
                                                                                    user_id = g.ToUserId, 
                                                                                    giftCard_id = g.GiftCardId,
                                                                                    message = g.Message,
                                                                                    meta = g.Meta
                                                                                    }).Distinct().ToArray();
            
            // Clearing before the send means commands queued while the request is in flight start
            // a new batch. A failed send is not re-queued. Clear also restarts ids at 0, so ids
            // returned earlier can match newer commands, and an old id passed to CancelCommand can
            // remove one of them.
            ClearPendingCommands();

            // Several of these arrays share a type (long[] and SendGiftDTO[]), so swapping two
            // arguments would still compile; the order must match SendCollectIgnoreBatch's
            // parameters.
            _client.SendCollectIgnoreBatch (ignoreGiftInstanceIds, giftDatas, giftCardDatas, 
                                            collectGifts, collectGiftBackInstanceIds, 
                                            giftBacks, respondGiftRequests, giftRequests)
                    .WithSuccessHandler((SendCollectIgnoreResponse resp) => { 
                        // The ignore ids are passed along so that ignore results can be matched to
                        // ids by position.
                        FilterOutSentItems(resp, ignoreGiftInstanceIds); 
                    })
                    .WithFailureHandler((online.client.bootstrap.IRequestInfo failedRequest, int reason, string description) => { 
                        // On failure AllGiftInfo is left unchanged.
                        return false;
                    }).Execute(120f);
        }

        /// <summary>
        /// Also resets the id sequence to 0.
        /// </summary>
        public void ClearPendingCommands ()
        {
            _endpointEvents.Clear();
        }

        #endregion

        /// <summary>
        /// Removes handled instances from GiftItems; gift card items are not touched. Ignore
        /// results carry only a status, so result i belongs to giftInstanceIdsToIgnore[i]. For
        /// example, ids [5, 9] with results [SUCCESS, another status] remove only 5. The other
        /// responses list instance ids directly. Removing an id that is not present does nothing.
        /// </summary>
        void FilterOutSentItems(SendCollectIgnoreResponse resp, long[] giftInstanceIdsToIgnore)
        {
            if (resp.ignoreGiftResponse != null && giftInstanceIdsToIgnore.Length > 0)
            {
                var responses = resp.ignoreGiftResponse.results;
                for (var i = 0; i < responses.Length; i++)
                {
                    if (responses[i] == GiftResult.SUCCESS)
                        AllGiftInfo.GiftItems.Remove(giftInstanceIdsToIgnore[i]);
                }
            }

            if (resp.collectGiftResponse != null && resp.collectGiftResponse.collectedGiftInstances != null)
            {
                foreach(var itemId in resp.collectGiftResponse.collectedGiftInstances)
                {
                    AllGiftInfo.GiftItems.Remove(itemId);
                }
            }

            if (resp.collectAndGiftBackResponse != null && resp.collectAndGiftBackResponse.collectionResponse != null && resp.collectAndGiftBackResponse.collectionResponse.collectedGiftInstances != null)
            {
                foreach(var itemId in resp.collectAndGiftBackResponse.collectionResponse.collectedGiftInstances)
                {
                    AllGiftInfo.GiftItems.Remove(itemId);
                }
            }

            // Answered gift requests leave the list the same way.
            if (resp.consumedGiftRequests != null && resp.consumedGiftRequests.collectedGiftInstances != null)
            {
                foreach(var itemId in resp.consumedGiftRequests.collectedGiftInstances)
                {
                    AllGiftInfo.GiftItems.Remove(itemId);
                }
            }
        }

        #region Gifting DTOs

        /// <summary>
        /// Each command stores the id it was queued under plus the data ExecutePendingCommands
        /// copies into the batch.
        /// </summary>
        public class CollectGiftCommand : IGiftingCommand
        {
            public CollectGiftCommand(int id, long giftInstanceId) { Id = id; GiftInstanceID = giftInstanceId; }
            public int Id { get; private set; }
            public long GiftInstanceID { get; private set; }
        }

        public class CollectAndGiftBackCommand : IGiftingCommand
        {
            /// <summary>
            /// The constructor takes toUserId before sendGiftDefId.
            /// EndpointEventCache.QueueCollectAndGiftBack takes them the other way round and
            /// reorders them when it calls this.
            /// </summary>
            public CollectAndGiftBackCommand(int id, long collectGiftInstanceId, long toUserId, long sendGiftDefId, string message, string meta)
            {
                Id = id; CollectGiftInstanceID = collectGiftInstanceId; ToUserId = toUserId; SendGiftDefID = sendGiftDefId; Message = message; Meta = meta;
            }
            public int Id { get; private set; }
            public long CollectGiftInstanceID { get; private set; }
            public long ToUserId { get; private set; }
            public long SendGiftDefID { get; private set; }
            public string Message { get; private set; }
            public string Meta { get; private set; }
        }
        
        /// <summary>
        /// As filled by QueueRespondToGiftRequest, GiftDefId is the requested definition and
        /// ToUserId is the request's sender.
        /// </summary>
        public class RespondToGiftRequestCommand : IGiftingCommand
        {
            public RespondToGiftRequestCommand(int id, long giftInstanceId, long giftDefId, long toUserId, string message, string meta)
            {
                Id = id; GiftInstanceID = giftInstanceId; GiftDefId = giftDefId; ToUserId = toUserId; Message = message; Meta = meta;
            }
            public int Id { get; private set; }
            public long GiftInstanceID { get; private set; }
            public long GiftDefId { get; private set; }
            public long ToUserId { get; private set; }
            public string Message { get; private set; }
            public string Meta { get; private set; }
        }

        public class IgnoreGiftCommand : IGiftingCommand
        {
            public IgnoreGiftCommand(int id, long giftInstanceId) { Id = id; GiftInstanceID = giftInstanceId; }
            public int Id { get; private set; }
            public long GiftInstanceID { get; private set; }
        }

        public class SendGiftCommand : IGiftingCommand
        {
            public SendGiftCommand(int id, long giftDefId, long toUserId, bool isRequest, string message, string meta) 
            { Id = id; GiftDefId = giftDefId; ToUserId = toUserId; IsRequest = isRequest; Message = message; Meta = meta; }
            public int Id { get; private set; }
            public long GiftDefId { get; private set; }
            public long ToUserId { get; private set; }
            public bool IsRequest { get; private set; }
            public string Message { get; private set; }
            public string Meta { get; private set; }
        }

        public class SendGiftCardCommand : IGiftingCommand
        {
            /// <summary>
            /// The constructor takes toUserId before giftCardId, matching QueueUseGiftCard.
            /// </summary>
            public SendGiftCardCommand(int id, long toUserId, long giftCardId, string message, string meta) 
            { Id = id; GiftCardId = giftCardId; ToUserId = toUserId; Message = message; Meta = meta; }
            public int Id { get; private set; }
            public long ToUserId { get; private set; }
            public long GiftCardId { get; private set; }
            public string Message { get; private set; }
            public string Meta { get; private set; }
        }

        #endregion

        #region Gifting Information

        /// <summary>
        /// Item wrappers are keyed by gift instance id and gift card id and kept across LoadInfo
        /// calls. An existing item therefore stays the same object, and its Command can be set by
        /// the queue methods.
        /// </summary>
        public class GiftingInfo : IGiftingInfo
        {
            readonly IGiftingClient _client;
            
            public GiftingInfo(IGiftingClient client)
            {
                _client = client;
		    	GiftDefTagsByGiftDefId = _client.Cache.giftDefTagsByGiftDefId;
				GiftDefs               = _client.Cache.giftDefs;
				// The item dictionaries start empty and are filled only by LoadInfo.
				GiftItems              = new Dictionary<long, IGiftItem>();
				GiftCardItems          = new Dictionary<long, IGiftCardItem>();
			}

            public IDictionary<long, List<GiftDefTagDTO>> GiftDefTagsByGiftDefId { get; private set; }

            public IDictionary<long, GiftDefDTO> GiftDefs { get; private set; }

            public IDictionary<long, IGiftItem> GiftItems { get; private set; }
			
            public IDictionary<long, IGiftCardItem> GiftCardItems { get; private set; }
			
            /// <summary>
            /// Adds wrappers only for ids not yet present. For ids already present it clears
            /// Command, so a reload ends any pending mark on that item. Nothing is removed here. It
            /// uses the cache's current giftDefs, not the GiftDefs property captured in the
            /// constructor. Instances whose definition is missing are skipped and tried again on
            /// the next call.
            /// </summary>
            public void LoadInfo ()
            {
                // Gifts
                var giftInstances = _client.Cache.giftInstances.Values;
                var giftCards = _client.Cache.giftCards.Values;

                var giftSenders = _client.Cache.giftSenders;
                var giftDefs = _client.Cache.giftDefs;
                var giftBacks = _client.Cache.giftBacks;

                foreach (var gift in giftInstances)
                {
                    if (!GiftItems.ContainsKey(gift.id))
                    {
                        var item = BuildGiftItem(gift, giftSenders, giftDefs, giftBacks);
                        if (item != null) GiftItems[gift.id] = item;
                    }
                    else
                    {
                        // With Command cleared, QueueRespondToGiftRequest accepts this item again.
                        GiftItems[gift.id].Command = null;
                    }
                }

                foreach (var giftCardDTO in giftCards)
                {
                    if (!GiftCardItems.ContainsKey(giftCardDTO.id))
                    {
                        var item =  BuildGiftCardItem(giftCardDTO, giftDefs);
                        if (item != null) GiftCardItems[giftCardDTO.id] = item;
                    }
                    else
                    {
                        GiftCardItems[giftCardDTO.id].Command = null;
                    }
                }
            }

            /// <summary>
            /// Senders are looked up by the sender id as a string, so 1234 becomes "1234". An
            /// unknown sender leaves giftSenderInfo at its default value and the item is still
            /// built. A missing definition returns null, so LoadInfo skips the instance. A missing
            /// gift-back list becomes an empty list.
            /// </summary>
            IGiftItem BuildGiftItem(GiftInstanceDTO gift, IDictionary<string, online.common.services.UserInfo> senders, IDictionary<long, GiftDefDTO> giftDefs, IDictionary<long, List<long>> giftBacks)
            {
                var senderId = gift.sender_user_id.ToString();

		    	online.common.services.UserInfo giftSenderInfo;
                senders.TryGetValue(senderId, out giftSenderInfo);
			
		    	GiftDefDTO giftDef;
                if (!giftDefs.TryGetValue(gift.giftDef_id, out giftDef)) return null;

                List<long> giftbacks;
		    	if (!giftBacks.TryGetValue(gift.giftDef_id, out giftbacks))
                    giftbacks = new List<long>();
		
		    	return new GiftItem(gift, giftDef, giftSenderInfo, giftbacks);
			}

            /// <summary>
            /// Returns null when the card's definition is not in giftDefs, so LoadInfo skips the
            /// card.
            /// </summary>
            IGiftCardItem BuildGiftCardItem(GiftCardDTO giftCardDTO, IDictionary<long, GiftDefDTO> giftDefs)
            {
            	var defId = giftCardDTO.giftDef_id;

            	GiftDefDTO giftDef;
                if (!giftDefs.TryGetValue(defId, out giftDef)) return null;

            	return new GiftCardItem(giftCardDTO, giftDef);
			}
        }

        #endregion

        #region Events and Commands

        /// <summary>
        /// Hands out ids in order from 0 and stores each command under its id; ids restart at 0
        /// after Clear.
        /// </summary>
        public class EndpointEventCache
        {
            /// <summary>
            /// The next id to hand out. It advances only when a command is stored, so a -1 return
            /// uses up no id.
            /// </summary>
            int _idSquence = 0;

            public EndpointEventCache()
            {
                CommandQueue = new Dictionary<int, IGiftingCommand>();
            }

            public IDictionary<int, IGiftingCommand> CommandQueue { get; private set; }

            public void Clear()
            {
                CommandQueue.Clear();
                _idSquence = 0;
            }

            public bool IsEmpty()
            {
                return CommandQueue.Count <= 0;
            }
                    
            /// <summary>
            /// Links the command to the item through Command; a null item returns -1.
            /// </summary>
            public int QueueIgnoreGift(IGiftItem giftToIgnore)
            {
                if (giftToIgnore != null)
                {
                    var id = _idSquence;
                    IGiftingCommand cmd = new IgnoreGiftCommand(id, giftToIgnore.Gift.id);
                    giftToIgnore.Command = cmd;
                    CommandQueue[id] = cmd;
                    _idSquence++;
                    return id;
                }
                return -1;
            }

            /// <summary>
            /// With no null check, the send and gift-card queue methods always store a command and
            /// return its id.
            /// </summary>
            public int QueueSendGift(long giftDefId, long toUserId, bool isRequest, string message, string meta)
            {
                var id = _idSquence;
                IGiftingCommand cmd = new SendGiftCommand(id, giftDefId, toUserId, isRequest, message, meta);
                _idSquence++;
                CommandQueue[id] = cmd;
                return id;
            }

            public int QueueUseGiftCard(long toUserId, long giftCardId, string message, string meta)
            {
                var id = _idSquence;
                IGiftingCommand cmd = new SendGiftCardCommand(id, toUserId, giftCardId, message, meta);
                _idSquence++;
                CommandQueue[id] = cmd;
                return id;
            }

            public int QueueCollectGift(IGiftItem gift)
            {
                if (gift != null)
                {
                    var id = _idSquence;
                    IGiftingCommand cmd = new CollectGiftCommand(id, gift.Gift.id);
                    gift.Command = cmd;
		    		CommandQueue[id] = cmd;
                    _idSquence++;
                    return id;
                }
                return -1;
            }

            public int QueueCollectAndGiftBack(long giftInstanceId, long sendGiftDefId, long toUserId, bool isRequest, string message, string meta)
            {
                var id = _idSquence;
                IGiftingCommand cmd = new CollectAndGiftBackCommand(id, giftInstanceId, toUserId, sendGiftDefId, message, meta);
                _idSquence++;
                CommandQueue[id] = cmd;
                return id;
            }

            /// <summary>
            /// Refuses an item that already has any Command, so a request can't be answered twice
            /// before a reload clears it; in that case it returns -1.
            /// </summary>
            public int QueueRespondToGiftRequest(IGiftItem giftReq, string message, string meta)
            {
                if (giftReq != null && giftReq.Command == null)
                {
                    var id = _idSquence;
                    IGiftingCommand cmd = new RespondToGiftRequestCommand(id, giftReq.Gift.id, giftReq.Gift.giftDef_id, giftReq.Gift.sender_user_id, message, meta);
                    _idSquence++;
                    giftReq.Command = cmd;
		    		CommandQueue[id] = cmd;
                    return id;
                }
                return -1;
            }
        }

        #endregion
    }

}
