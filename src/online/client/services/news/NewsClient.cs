using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using common.x;
using common.x.tinyjson;
using online.client.bootstrap;
using online.common.services.news;
using UnityEngine;

namespace online.client.services.news
{
	/// <summary>
	/// News pages of the server's catalogs, and which of them are due to be shown: a page's
	/// frequency is ALWAYS, ONCE, DAILY, WEEKLY, or a number of hours between two showings.
	/// When each page was last shown is kept in PlayerPrefs.
	/// </summary>
	public class NewsClient : AbstractServiceClient, INewsClient
	{
		private const string ShownTimesPref = "NewsClient.ShownTimes";

		private readonly Dictionary<string, NewsCatalogDTO> _catalogs = new Dictionary<string, NewsCatalogDTO>();
		private Dictionary<string, DateTime> _shownTimes;

		public NewsClient(RequestFactory requestFactory)
			: base(requestFactory)
		{
		}

		public void Start(StartNewsResponse resp)
		{
			if (resp == null || resp.catalogs == null)
			{
				return;
			}
			foreach (KeyValuePair<string, NewsCatalogDTO> catalog in resp.catalogs)
			{
				_catalogs[catalog.Key] = catalog.Value;
			}
		}

		public IServiceRequest<StartNewsResponse> Start(string[] newsCatalogNames)
		{
			return CreateGetServiceRequest<StartNewsRequest, StartNewsResponse>()
				.WithQueryString(newsCatalogNames.ToQueryParamCsv("names"))
				.WithSuccessHandler(Start);
		}

		public List<string> GetNewsURLToDisplay(string[] catalogNames = null)
		{
			DateTime now = DateTime.UtcNow;
			List<string> urls = new List<string>();
			IEnumerable<NewsCatalogDTO> catalogs = catalogNames == null
				? _catalogs.Values
				: catalogNames.Where(n => n != null && _catalogs.ContainsKey(n)).Select(n => _catalogs[n]);
			foreach (NewsCatalogDTO catalog in catalogs)
			{
				foreach (NewsCatalogItemDTO item in catalog.news ?? new NewsCatalogItemDTO[0])
				{
					if (item != null && !string.IsNullOrEmpty(item.url) && IsDue(item, now) && !urls.Contains(item.url))
					{
						urls.Add(item.url);
					}
				}
			}
			return urls;
		}

		public void UpdateDisplayedNewsShownTime(List<string> displayedUrls)
		{
			Dictionary<string, DateTime> shown = ShownTimes;
			foreach (string url in displayedUrls ?? new List<string>())
			{
				shown[url] = DateTime.UtcNow;
			}
			PlayerPrefs.SetString(ShownTimesPref, JSON.Dump(shown.ToDictionary(x => x.Key, x => x.Value.ToString("o", CultureInfo.InvariantCulture)), EncodeOptions.NoTypeHints));
			PlayerPrefs.Save();
		}

		private Dictionary<string, DateTime> ShownTimes
		{
			get
			{
				if (_shownTimes == null)
				{
					_shownTimes = new Dictionary<string, DateTime>();
					string stored = PlayerPrefs.GetString(ShownTimesPref, string.Empty);
					if (!string.IsNullOrEmpty(stored))
					{
						try
						{
							foreach (KeyValuePair<string, string> entry in JSON.Load(stored).Make<Dictionary<string, string>>())
							{
								_shownTimes[entry.Key] = DateTime.Parse(entry.Value, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
							}
						}
						catch (Exception e)
						{
							Logger.Warn("Could not read when news were shown: " + e.Message);
						}
					}
				}
				return _shownTimes;
			}
		}

		private bool IsDue(NewsCatalogItemDTO item, DateTime now)
		{
			DateTime lastShown;
			if (!ShownTimes.TryGetValue(item.url, out lastShown))
			{
				return true;
			}
			string frequency = (item.frequency ?? string.Empty).Trim().ToUpperInvariant();
			double hours;
			switch (frequency)
			{
			case "ALWAYS":
				return true;
			case "ONCE":
				return false;
			case "DAILY":
				return now - lastShown >= TimeSpan.FromDays(1);
			case "WEEKLY":
				return now - lastShown >= TimeSpan.FromDays(7);
			default:
				return double.TryParse(frequency, NumberStyles.Float, CultureInfo.InvariantCulture, out hours) && now - lastShown >= TimeSpan.FromHours(hours);
			}
		}
	}
}
