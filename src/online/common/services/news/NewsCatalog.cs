/*
 * Data shapes for a news catalog: a name plus an array of items, each holding a url and a
 * frequency string.
 */
namespace online.common.services.news
{
    public class NewsCatalogDTO
    {
        public string name { get; set; }
        public NewsCatalogItemDTO[] news { get; set; }
    }

    public class NewsCatalogItemDTO
    {
        public string url { get; set; }
        public string frequency { get; set; }
    }
}
