/*
 * Keeps a client-side store of offer-pack key/value entries and answers timing questions from it.
 * The store is filled from a data response or from the update request's success result. Values are
 * read as seconds since the epoch. IsOfferRetriggered prefers the cached time for the key and
 * falls back to the required quest's first success time.
 */
using System;
using System.Collections.Generic;
using online.client.bootstrap;
using online.client.services.healthcheck;
using online.common.services.datastore2;
using online.common.services.photon;
using blackcomb.common.services.quest;
using common.x.systemex;

namespace offerPacks {
	public class OfferPackClient : AbstractServiceClient , IOfferPackClient {
		/// <summary>
		/// Keyed by each entry's k; later data for the same key replaces the earlier entry.
		/// </summary>
		private Dictionary<string, GetKeyValueDTO> _cache;

		public OfferPackClient( RequestFactory requestFactory )
			: base( requestFactory ) {
			_cache = new Dictionary<string, GetKeyValueDTO>();
		}


		public void UpdateLocalOfferPackData( OfferPackDataResponse resp ) {
			if ( resp != null && resp.Kvp != null ) {
				UpdateCachedData( resp.Kvp );
			}
		}


		public IServiceRequest<OfferPackUpdateResponse> UpdateData( string[] lastOfferedKeys ) {
			var req = new OfferPackUpdateRequest { LastOfferedTypes = lastOfferedKeys };
			return CreatePostServiceRequest<OfferPackUpdateRequest, OfferPackUpdateResponse>()
				.WithPostBody( req )
				.WithSuccessHandler( ( resp ) => {
										UpdateCachedData( resp.UpdatedData );
									}
				)
				.WithFailureHandler( ( reqInfo, reason, desc ) => {
										GARLETORDebug.LogError( AuthenticatePhotonClientResponse.StopAllConnections("", 8028));
										return true;
									}
				);
		}

		private void UpdateCachedData( GetKeyValueDTO[] data ) {
			for ( int i = 0; i < data.Length; ++i ) {
				_cache[data[i].k] = data[i];
			}
		}

		public Boolean IsOfferRetriggered( IServerDateTimeProvider dateTimeProvider, String key, double retriggerMin, BlackcombQuestDTO requiredQuest ) {
			DateTime now = dateTimeProvider.ProjectedServerTime.Value;

			// check update list then requirement quest
			GetKeyValueDTO getLastPurchasedTimeResp = null;
			double epocSec = -1;
			// Retriggered once retriggerMin minutes have passed since the cached time, e.g. cached
			// 1000 s with 30 minutes resets at 2800 s. An unparsable cached value falls through to
			// the quest's first success time; with neither, it returns false.
			if ( _cache.TryGetValue( key, out getLastPurchasedTimeResp ) && Double.TryParse( getLastPurchasedTimeResp.v, out epocSec ) ) {
				DateTime dateToCheck = DateTimeEx.Epoch.AddSeconds( epocSec );
				DateTime resetDate = dateToCheck.AddMinutes( retriggerMin );
				return now >= resetDate;
			} else if ( requiredQuest.firstTimeSuccess.HasValue ) {
				DateTime dateToCheck = DateTimeEx.Epoch.AddSeconds( requiredQuest.firstTimeSuccess.Value ).AddMinutes( retriggerMin );
				return now >= dateToCheck;
			}

			return false;
		}

		public DateTime? GetDateTimeValueFromEpocSec( string key ) {
			GetKeyValueDTO resp;
			double epocSec = -1;
			if ( !_cache.TryGetValue( key, out resp ) )
 				return null;

			// A present but unparsable value is logged and gives null, the same result as a
			// missing key.
			if ( !Double.TryParse( resp.v, out epocSec ) ) {
				GARLETORDebug.LogError( "OfferPackClient - Cannot parse DateTime from epoc milliseconds" + resp );
				return null;
			}

			return DateTimeEx.Epoch.AddSeconds( epocSec );
		}
	}
}
