/*
 * Builds the gifting requests and keeps their replies in a GiftCache owned by this client. Start
 * and refresh replies go to the cache. Collect replies remove the collected gifts, send replies
 * update the next allowed send time, and both pass any transaction output to the item client when
 * one was given. Combined requests reuse these handlers for each part of their reply, and the
 * handlers skip null parts. Validation checks planned sends against the cached definitions and
 * gift cards without making a request.
 */
using System;
using online.client.bootstrap;
using online.client.services.itemtx;
using online.common.services.gifting;
using online.common.services.itemtx;

namespace online.client.services.gifting
{
	/// <summary>
	/// Sends, collects and ignores gifts; collected gifts' items reach the item client's cache.
	/// </summary>
	public class GiftingClient : AbstractServiceClient, IGiftingClient
	{
		private readonly ItemTxClient _itemTxClient;
		/// <summary>
		/// Made here and exposed through Cache, so readers see the changes the handlers make.
		/// </summary>
		private readonly GiftCache _cache = new GiftCache();

		/// <summary>
		/// Without an item client, gift items are not pushed to the user's item cache.
		/// </summary>
		public GiftingClient(RequestFactory requestFactory, ItemTxClient itemTxClient = null)
			: base(requestFactory)
		{
			_itemTxClient = itemTxClient;
		}

		public GiftCache Cache
		{
			get { return _cache; }
		}

		public DateTime NextSendAllowed
		{
			get { return _cache.nextSendAllowed; }
		}

		public void UpdateCache(StartGiftingSystemResponse resp)
		{
			if (resp != null)
			{
				_cache.Update(resp);
			}
		}

		public void UpdateCache(RefreshGiftingSystemResponse resp)
		{
			if (resp != null)
			{
				_cache.Update(resp);
			}
		}

		private void UpdateItems(ItemTxResponse.TxOutputDTO txOutput)
		{
			if (_itemTxClient != null && txOutput != null)
			{
				_itemTxClient.UpdateUserCache(txOutput);
			}
		}

		private void OnCollected(CollectGiftResponse resp)
		{
			if (resp == null)
			{
				return;
			}
			// Removes the ids the server reports as collected, then applies the items.
			_cache.RemoveGifts(resp.collectedGiftInstances);
			UpdateItems(resp.txOutput);
		}

		private void OnSent(SendGiftResponse resp)
		{
			if (resp == null)
			{
				return;
			}
			// A reply without a time keeps the cached one.
			if (resp.nextSendAllowed.HasValue)
			{
				_cache.nextSendAllowed = resp.nextSendAllowed.Value;
			}
			UpdateItems(resp.txOutput);
		}

		public IServiceRequest<StartGiftingSystemResponse> StartSystem()
		{
			return CreatePostServiceRequest<StartGiftingSystemRequest, StartGiftingSystemResponse>()
				.WithPostBody(new StartGiftingSystemRequest())
				.WithSuccessHandler(UpdateCache);
		}

		public IServiceRequest<RefreshGiftingSystemResponse> RefreshGiftingSystem()
		{
			return CreatePostServiceRequest<RefreshGiftingSystemRequest, RefreshGiftingSystemResponse>()
				.WithPostBody(new RefreshGiftingSystemRequest())
				.WithSuccessHandler(UpdateCache);
		}

		/// <summary>
		/// On success, the ids from the request are removed; the reply itself is not read.
		/// </summary>
		public IServiceRequest<IgnoreGiftResponse> IgnoreGifts(long[] giftInstanceIds)
		{
			return CreatePostServiceRequest<IgnoreGiftRequest, IgnoreGiftResponse>()
				.WithPostBody(new IgnoreGiftRequest { giftInstanceIds = giftInstanceIds })
				.WithSuccessHandler(resp => _cache.RemoveGifts(giftInstanceIds));
		}

		public IServiceRequest<SendGiftResponse> SendGift(SendGiftDTO[] gifts, SendGiftCardDTO[] giftCards)
		{
			return CreatePostServiceRequest<SendGiftRequest, SendGiftResponse>()
				.WithPostBody(new SendGiftRequest { gifts = gifts, giftCards = giftCards })
				.WithSuccessHandler(OnSent);
		}

		public IServiceRequest<CollectGiftResponse> CollectGift(long[] giftInstanceIds)
		{
			return CreatePostServiceRequest<CollectGiftRequest, CollectGiftResponse>()
				.WithPostBody(new CollectGiftRequest { giftInstanceIds = giftInstanceIds })
				.WithSuccessHandler(OnCollected);
		}

		public IServiceRequest<CollectAndGiftBackResponse> CollectAndGiftBack(long[] giftInstanceIds, SendGiftDTO[] giftsToSend)
		{
			return CreatePostServiceRequest<CollectAndGiftBackRequest, CollectAndGiftBackResponse>()
				.WithPostBody(new CollectAndGiftBackRequest { giftInstanceIds = giftInstanceIds, giftsToSend = giftsToSend })
				.WithSuccessHandler(resp =>
				{
					// The collection is applied before the send.
					if (resp != null)
					{
						OnCollected(resp.collectionResponse);
						OnSent(resp.sendResponse);
					}
				});
		}

		public IServiceRequest<SendCollectIgnoreResponse> SendCollectIgnoreBatch(long[] giftInstancesToIgnore, SendGiftDTO[] sendGifts, SendGiftCardDTO[] sendGiftCards,
		                                                                         long[] giftInstancesToCollect, long[] giftInstancesToCollectAndSendBack,
		                                                                         SendGiftDTO[] giftsToSendBack, long[] giftRequestIdsToConsume, SendGiftDTO[] giftRequestReplies)
		{
			return CreatePostServiceRequest<SendCollectIgnoreRequest, SendCollectIgnoreResponse>()
				.WithPostBody(new SendCollectIgnoreRequest
				{
					giftInstancesToIgnore = giftInstancesToIgnore,
					sendGifts = sendGifts,
					sendGiftCards = sendGiftCards,
					giftInstancesToCollect = giftInstancesToCollect,
					giftInstancesToCollectAndSendBack = giftInstancesToCollectAndSendBack,
					giftsToSendBack = giftsToSendBack,
					giftRequestIdsToConsume = giftRequestIdsToConsume,
					giftRequestReplies = giftRequestReplies
				})
				.WithSuccessHandler(resp =>
				{
					if (resp == null)
					{
						return;
					}
					// Removes the ids this call asked to ignore, and only when the reply has an
					// ignore part.
					if (resp.ignoreGiftResponse != null)
					{
						_cache.RemoveGifts(giftInstancesToIgnore);
					}
					// Parts are applied in this order: send, collect, collect-and-send-back,
					// consumed requests, replies. Each handler ignores a null part.
					OnSent(resp.sendGiftResponse);
					OnCollected(resp.collectGiftResponse);
					if (resp.collectAndGiftBackResponse != null)
					{
						OnCollected(resp.collectAndGiftBackResponse.collectionResponse);
						OnSent(resp.collectAndGiftBackResponse.sendResponse);
					}
					// Consumed gift requests come back as a collect reply and are applied like
					// collected gifts.
					OnCollected(resp.consumedGiftRequests);
					OnSent(resp.giftRequestRepliesResponse);
				});
		}

		/// <summary>
		/// Checks gifts about to be sent: each must have a known definition, and a gift card must
		/// be the user's. Fills the results and tells whether all passed.
		/// </summary>
		public bool ValidGiftDefsAndCheckLockedItems(SendGiftDTO[] sendGifts, SendGiftCardDTO[] sendGiftCards, GiftResultDTO[] giftResults, GiftResultDTO[] giftCardResults)
		{
			bool valid = true;
			// A result is written only where giftResults has a slot at the same index, but every
			// gift still counts toward the return value. Example: with definitions {7}, gifts of 7
			// and 9 give SUCCESS and FAILURE_NOT_FOUND, and the method returns false.
			for (int i = 0; sendGifts != null && i < sendGifts.Length; i++)
			{
				bool known = _cache.giftDefs.ContainsKey(sendGifts[i].giftDef_id);
				valid &= known;
				if (giftResults != null && i < giftResults.Length)
				{
					giftResults[i] = new GiftResultDTO
					{
						result = known ? GiftResult.SUCCESS : GiftResult.FAILURE_NOT_FOUND,
						giftDef_id = sendGifts[i].giftDef_id,
						to_user_id = sendGifts[i].to_user_id
					};
				}
			}
			for (int i = 0; sendGiftCards != null && i < sendGiftCards.Length; i++)
			{
				GiftCardDTO card;
				GiftResult result = GiftResult.SUCCESS;
				// A card fails when it isn't cached or its definition is unknown.
				if (!_cache.giftCards.TryGetValue(sendGiftCards[i].giftCard_id, out card) || !_cache.giftDefs.ContainsKey(card.giftDef_id))
				{
					result = GiftResult.FAILURE_NOT_FOUND;
				}
				valid &= result == GiftResult.SUCCESS;
				// A card that isn't cached reports definition id 0.
				if (giftCardResults != null && i < giftCardResults.Length)
				{
					giftCardResults[i] = new GiftResultDTO
					{
						result = result,
						giftDef_id = card != null ? card.giftDef_id : 0,
						to_user_id = sendGiftCards[i].user_id
					};
				}
			}
			// The cache is left unchanged.
			return valid;
		}
	}
}
