/*
 * Builds leaderboard requests: a user's rows over several maps, a map's ranked rows, and the rows
 * around the user on a map. Map-wide reads go out as GET with their filters in a query string, and
 * the others as POST bodies. Rows can also be kept in memory by sub-category.
 */
using System;
using System.Collections.Generic;
using online.client.bootstrap;
using online.common.services.leaderboards;

namespace online.client.services.leaderboards
{
	public class LeaderboardsClient : AbstractServiceClient, ILeaderboardsClient
	{
		/// <summary>
		/// Rows per sub-category id; a later call with the same id replaces the earlier rows.
		/// </summary>
		private readonly Dictionary<int, LeaderboardEntryDTO[]> cachedRows = new Dictionary<int, LeaderboardEntryDTO[]>();

		public LeaderboardsClient(RequestFactory requestFactory)
			: base(requestFactory)
		{
		}

		public void CacheRowByID(int subCategoryId, LeaderboardEntryDTO[] rows)
		{
			cachedRows[subCategoryId] = rows;
		}

		public IServiceRequest<UserLeaderboardsResponse> GetUserLeaderboardsByMaps(string userId, string[] maps, string[] reportMetaKeys = null)
		{
			return CreatePostServiceRequest<GetUserLeaderboardsByMapsRequest, UserLeaderboardsResponse>()
				.WithUriToken("userId", userId)
				.WithPostBody(new GetUserLeaderboardsByMapsRequest { maps = maps, reportMetaKeys = reportMetaKeys });
		}

		public IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsByMap(string map, string matchType, string[] userIds = null, LeaderboardStatEntryView view = null,
		                                                                       string[] reportMetaKeys = null, int startRank = 0, int limit = 0)
		{
			// A missing view leaves both view fields null, so they drop out of the query string.
			GetLeaderboardsByMapRequest query = new GetLeaderboardsByMapRequest
			{
				matchType = matchType,
				userIds = userIds,
				reportMetaKeys = reportMetaKeys,
				viewName = view != null ? view.name : null,
				viewValue = view != null ? view.value : null,
				startRank = startRank,
				limit = limit
			};
			return CreateGetServiceRequest<GetLeaderboardsByMapRequest, LeaderboardsByMapResponse>()
				.WithUriToken("mapName", map)
				.WithQueryString(ToQueryString(query));
		}

		public IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsForMap(string matchtypeID, string mapName, LeaderboardStatEntryView view = null, int startRank = 0,
		                                                                        int limit = 200, string[] reportMetaKeys = null)
		{
			// Takes the match type before the map name, the reverse order of GetLeaderboardsByMap,
			// and asks for 200 rows by default.
			return GetLeaderboardsByMap(mapName, matchtypeID, null, view, reportMetaKeys, startRank, limit);
		}

		public IServiceRequest<LeaderboardsByMapResponse> GetLeaderboardsNearMeForMap(string leaderbaordDefId, string mapName, int limit = 200, LeaderboardStatEntryView view = null)
		{
			// Sends only the view's name, not its value.
			return CreatePostServiceRequest<GetLeaderboardsByMapNearMeRequest, LeaderboardsByMapResponse>()
				.WithUriToken("mapName", mapName)
				.WithPostBody(new GetLeaderboardsByMapNearMeRequest
				{
					leaderboardDefId = leaderbaordDefId,
					mapName = mapName,
					viewName = view != null ? view.name : null,
					limit = limit
				});
		}

		/// <summary>
		/// Null or empty values and non-positive ranks and limits are left out, and arrays repeat
		/// their key. Match type ranked, user ids a and b and limit 50 give
		/// matchType=ranked&amp;userId=a&amp;userId=b&amp;limit=50, and nothing set gives an empty
		/// string.
		/// </summary>
		private static string ToQueryString(IUriQueryStringParams query)
		{
			List<string> parts = new List<string>();
			Add(parts, "matchType", query.matchType);
			foreach (string userId in query.userIds ?? new string[0])
			{
				Add(parts, "userId", userId);
			}
			foreach (string key in query.reportMetaKeys ?? new string[0])
			{
				Add(parts, "reportMetaKey", key);
			}
			Add(parts, "viewName", query.viewName);
			Add(parts, "viewValue", query.viewValue);
			if (query.startRank > 0)
			{
				Add(parts, "startRank", query.startRank.ToString());
			}
			if (query.limit > 0)
			{
				Add(parts, "limit", query.limit.ToString());
			}
			return string.Join("&", parts.ToArray());
		}

		private static void Add(List<string> parts, string name, string value)
		{
			if (!string.IsNullOrEmpty(value))
			{
				// Values are percent-escaped; names are written as given.
				parts.Add(name + "=" + Uri.EscapeDataString(value));
			}
		}
	}
}
