/*
 * Lookup result pairing the rectangle a sprite occupies in an atlas page with that page's texture.
 */
using UnityEngine;

namespace online.client.services.cms.imagelib.atlasing
{
    public class AtlasSprite
    {
        public SpriteRect Placement;
        public Texture2D Texture;

        public AtlasSprite(SpriteRect placement, Texture2D texture)
        {
            Placement = placement;
            Texture = texture;
        }
    }
}
