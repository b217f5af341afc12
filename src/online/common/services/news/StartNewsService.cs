/*
 * GET /news/catalogs request listing several catalog names; the response maps string keys to
 * NewsCatalogDTO values.
 */
using System.Collections.Generic;

namespace online.common.services.news
{
    [RhRoute("/news/catalogs", "GET")]
    public class StartNewsRequest
    {
        public string[] names { get; set; }
    }

    public class StartNewsResponse
    {
		public Dictionary<string, NewsCatalogDTO> catalogs { get; set; }
    }
}
