/*
 * Builds POST requests for administrative key/value datastore operations, each aimed at the user
 * named by the userId argument. Every method creates its request through CreatePostServiceRequest
 * and attaches a request DTO as the body. No success handler is attached, so no response is cached
 * on the client. The methods share no state and can be called in any order.
 */
using online.client.bootstrap;
using online.common.services.datastore2;

namespace online.client.services.datastore2
{
    public sealed class Datastore2AdminClient : AbstractServiceClient, IDatastore2AdminClient
    {
        public Datastore2AdminClient(RequestFactory requestFactory) : base(requestFactory) { }

        /// <summary>
        /// The keysToSet array is passed into the DTO as it is, under the kvps field, with no
        /// checks for null or empty input.
        /// </summary>
        public IServiceRequest<SetKeysAdminResponse> SetKeys(string userId, SetKeyValueAdminDTO[] keysToSet)
        {
            return CreatePostServiceRequest<SetKeysAdminRequest, SetKeysAdminResponse>()
                .WithPostBody(new SetKeysAdminRequest
                {
                    user_id = userId,
                    kvps = keysToSet
                });
        }

        public IServiceRequest<GetKeysAdminResponse> GetKeys(string userId, string[] keys)
        {
            return CreatePostServiceRequest<GetKeysAdminRequest, GetKeysAdminResponse>()
                .WithPostBody(new GetKeysAdminRequest
                {
                    user_id = userId,
                    keys = keys
                });
        }

        /// <summary>
        /// The keys array is placed in the body without checks, so a null or duplicate key reaches
        /// the server unchanged.
        /// </summary>
        public IServiceRequest<DeleteKeysAdminResponse> DeleteKeys(string userId, string[] keys)
        {
            return CreatePostServiceRequest<DeleteKeysAdminRequest, DeleteKeysAdminResponse>()
                .WithPostBody(new DeleteKeysAdminRequest
                {
                    user_id = userId,
                    keys = keys
                });
        }

        /// <summary>
        /// Only the user id goes into the body; no key filter is sent.
        /// </summary>
        public IServiceRequest<GetKeyListingAdminResponse> GetKeyListing(string userId)
        {
            return CreatePostServiceRequest<GetKeyListingAdminRequest, GetKeyListingAdminResponse>()
                .WithPostBody(new GetKeyListingAdminRequest
                {
                    user_id = userId
                });
        }
    }
}
