/*
 * Declares a news client. Start either applies a response or requests news for catalog names, and
 * the other methods fetch URLs to display and record when they were shown.
 */
using System.Collections.Generic;
using online.client.bootstrap;
using online.common.services.news;

namespace online.client.services.news
{
    public interface INewsClient
    {
        void Start(StartNewsResponse resp);

        IServiceRequest<StartNewsResponse> Start(string[] newsCatalogNames);

        List<string> GetNewsURLToDisplay(string[] catalogNames = null);

        void UpdateDisplayedNewsShownTime(List<string> displayedUrls);
    }
}
