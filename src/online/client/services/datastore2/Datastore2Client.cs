/*
 * Builds POST requests that set, read and delete key/value entries. Unlike the admin client, these
 * bodies carry no user id field. No success handlers are attached, so responses are not cached
 * here.
 */
using online.client.bootstrap;
using online.common.services.datastore2;

namespace online.client.services.datastore2
{
    public sealed class Datastore2Client : AbstractServiceClient, IDatastore2Client
    {
        public Datastore2Client(RequestFactory requestFactory) : base(requestFactory) { }

        /// <summary>
        /// The keysToSet array is passed in as it is under kvps, with no checks for null, empty or
        /// duplicate entries.
        /// </summary>
        public IServiceRequest<SetKeysResponse> SetKeys(SetKeyValueDTO[] keysToSet)
        {
            return CreatePostServiceRequest<SetKeysRequest, SetKeysResponse>()
                .WithPostBody(new SetKeysRequest
                {
                    kvps = keysToSet
                });
        }

        public IServiceRequest<GetKeysResponse> GetKeys(string[] keys)
        {
            return CreatePostServiceRequest<GetKeysRequest, GetKeysResponse>()
                .WithPostBody(new GetKeysRequest
                {
                    keys = keys
                });
        }

        public IServiceRequest<DeleteKeysResponse> DeleteKeys(string[] keys)
        {
            return CreatePostServiceRequest<DeleteKeysRequest, DeleteKeysResponse>()
                .WithPostBody(new DeleteKeysRequest
                {
                    keys = keys
                });
        }
    }
}
