/*
 * Offer pack client that stores a server response locally and requests updates given the last
 * offered keys. It also checks whether an offer retriggers, using server time, a retrigger minimum
 * and a required quest, and reads epoch-second dates by key.
 */
using System;
using online.client.bootstrap;
using blackcomb.common.services.quest;

namespace offerPacks
{
    public interface IOfferPackClient
    {
        void UpdateLocalOfferPackData (OfferPackDataResponse resp);

        IServiceRequest<OfferPackUpdateResponse> UpdateData (string[] lastOfferedKeys);

        bool IsOfferRetriggered(global::online.client.services.healthcheck.IServerDateTimeProvider dateTimeProvider,
                                string key, double retriggerMin,
                                BlackcombQuestDTO requiredQuest);

        DateTime? GetDateTimeValueFromEpocSec (string key);
    }
}
