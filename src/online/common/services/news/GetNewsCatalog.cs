/*
 * GET /news/catalog request naming one catalog, and a response wrapping a single NewsCatalogDTO.
 */
namespace online.common.services.news
{
    [RhRoute("/news/catalog", "GET")]
    public class GetNewsCatalogRequestTest
    {
        public string name { get; set; }
    }

    public class GetNewsCatalogResponseTest
    {
        public NewsCatalogDTO catalog { get; set; }
    }
}
