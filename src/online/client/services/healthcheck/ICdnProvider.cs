/*
 * Exposes two read-only CDN strings, one singular-named and one plural-named.
 */
namespace online.client.services.healthcheck
{
    public interface ICdnProvider
    {
        string CDN { get; }

        string CDNs { get; }
    }
}
