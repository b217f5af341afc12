/*
 * Settings for an atlas group, defaulting to 1024-pixel square pages fixed at usage 95 with no
 * downscaling or border; the copy constructor duplicates each field and shares the factory
 * instance.
 */
namespace online.client.services.cms.imagelib.atlasing
{
    public class AtlasGroupConfig
    {
        /// <summary>
        /// Right-shift applied to sprite sizes, so 1 halves each side and 2 quarters it.
        /// </summary>
        public int DownScaleShift;
        public int AtlasPageSize;
        public float FixLimit;
        public int Border;
        public IAtlasMakerFactory AtlasMakerFactory;

        public AtlasGroupConfig(IAtlasMakerFactory atlasMakerFactory)
        {
            DownScaleShift = 0;
            AtlasPageSize = 1024;
            FixLimit = 95.0f;
            Border = 0;
            AtlasMakerFactory = atlasMakerFactory;
        }

        public AtlasGroupConfig(AtlasGroupConfig cfg)
        {
            //copy constructor for initializing a new group to the same
            //specs.
            DownScaleShift = cfg.DownScaleShift;
            AtlasPageSize = cfg.AtlasPageSize;
            FixLimit = cfg.FixLimit;
            Border = cfg.Border;
            AtlasMakerFactory = cfg.AtlasMakerFactory;
        }
    }
}
