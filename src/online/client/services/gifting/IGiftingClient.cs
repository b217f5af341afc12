/*
 * Declares a gifting client. Each server call returns an IServiceRequest typed by its response,
 * and the two UpdateCache overloads apply start and refresh responses to the local GiftCache. Gift
 * instances are referenced by long ids, and sends are described by SendGiftDTO and SendGiftCardDTO
 * arrays.
 */
using System;
using online.client.bootstrap;
using online.common.services.gifting;

namespace online.client.services.gifting
{
    public interface IGiftingClient
    {
        GiftCache Cache { get; }

        DateTime NextSendAllowed { get; }

        void UpdateCache(StartGiftingSystemResponse resp);

        void UpdateCache(RefreshGiftingSystemResponse resp);

        IServiceRequest<StartGiftingSystemResponse> StartSystem();

        IServiceRequest<RefreshGiftingSystemResponse> RefreshGiftingSystem();

        IServiceRequest<IgnoreGiftResponse> IgnoreGifts(long[] giftInstanceIds);

        IServiceRequest<SendGiftResponse> SendGift(SendGiftDTO[] gifts, SendGiftCardDTO[] giftCards);

        IServiceRequest<CollectGiftResponse> CollectGift(long[] giftInstanceIds);

        IServiceRequest<CollectAndGiftBackResponse> CollectAndGiftBack(long[] giftInstanceIds, SendGiftDTO[] giftsToSend);

        /// <summary>
        /// Bundles ignore, send, collect, collect-and-send-back, request consumption and request
        /// replies into one request, taking one array per kind of operation.
        /// </summary>
        IServiceRequest<SendCollectIgnoreResponse> SendCollectIgnoreBatch(long[] giftInstancesToIgnore, SendGiftDTO[] sendGifts, SendGiftCardDTO[] sendGiftCards, long[] giftInstancesToCollect, long[] giftInstancesToCollectAndSendBack, SendGiftDTO[] giftsToSendBack, long[] giftRequestIdsToConsume, SendGiftDTO[] giftRequestReplies);

        bool ValidGiftDefsAndCheckLockedItems(SendGiftDTO[] sendGifts, SendGiftCardDTO[] sendGiftCards, GiftResultDTO[] giftResults, GiftResultDTO[] giftCardResults);
    }
}
