/*
 * Packs textures into a growing list of atlas pages, each wrapping an atlas maker from the
 * configured factory. AddSprite scales the source, pads it with a transparent border and offers it
 * to each page in turn, opening a new page only when every existing page refuses it. It records
 * which page took each name. GetSpriteData finds the page through that record and trims the border
 * off the returned rectangle.
 */
using System;
using System.Collections.Generic;

namespace online.client.services.cms.imagelib.atlasing
{
    public class AtlasGroup : IDisposable
    {
        /// <summary>
        /// Wraps one atlas maker and fixes it right after any successful add that brings its usage
        /// to or above the group's fix limit.
        /// </summary>
        private class AtlasPage : IDisposable
        {
            private IAtlasMaker _atlasMaker;
            private float _fixLimit;
            public AtlasPage(IAtlasMaker atlasMaker, float fixLimit)
            {
                _atlasMaker = atlasMaker;
                _fixLimit = fixLimit;
            }

            public bool AddSprite(UnityEngine.Texture2D source, string name)
            {
                bool success = _atlasMaker.AddSprite(source, name);
                if (success && _atlasMaker.GetUsage() >= _fixLimit)
                {
                    _atlasMaker.Fix();
                }
                return success;
            }

            public AtlasSprite GetSpriteData(string name)
            {
                return _atlasMaker.GetSpriteData(name);
            }

            public void Dispose()
            {
                if (_atlasMaker != null)
                {
                    _atlasMaker.Dispose();
                }
            }
        }

        /// <summary>
        /// Maps each sprite name to the index of the page holding it; adding a name again
        /// overwrites its entry with the newer page.
        /// </summary>
        private Dictionary<string, int> _spriteNameToPage;
        private List<AtlasPage> _atlasPages;
        private AtlasGroupConfig _config;

        public AtlasGroup(AtlasGroupConfig config)
        {
            _spriteNameToPage = new Dictionary<string, int>();
            _atlasPages = new List<AtlasPage>();
            // The config is copied, so later edits to the caller's object do not reach this group,
            // though the factory instance is shared.
            _config = new AtlasGroupConfig(config);
            //add the first page by default.
            _atlasPages.Add(
                new AtlasPage(
                    _config.AtlasMakerFactory.CreateAtlasMaker(_config.AtlasPageSize),
                    _config.FixLimit));
        }

        public bool AddSprite(UnityEngine.Texture2D source, string name, int width = 0, int height = 0)
        {
            UnityEngine.Texture2D addMe = source;
            // A width or height of 0 means the source's own size; either way it is shifted right
            // by DownScaleShift, so a shift of 1 turns 256 into 128.
            int w = width == 0 ? source.width >> _config.DownScaleShift : width >> _config.DownScaleShift;
            int h = height == 0 ? source.height >> _config.DownScaleShift : height >> _config.DownScaleShift;
            int destTextureWidth = w;
            int destTextureHeight = h;

            destTextureWidth += _config.Border;
            destTextureHeight += _config.Border;

            // A padded sprite larger than a page can fit on no page, so it is refused before any
            // page is tried.
            if (destTextureWidth > _config.AtlasPageSize || destTextureHeight > _config.AtlasPageSize)
            {
                return false; //image is too big for this atlas group.
            }

            //check to see if we need to downsample this sprite
            if (destTextureWidth != source.width ||
                destTextureHeight != source.height || _config.Border > 0)
            {
                // The image sits half the border in, rounded up: with Border 3 it starts 2 pixels
                // in, leaving 2 border pixels before it and 1 after it on each axis.
                bool borderIsOdd = (_config.Border & 1) == 1;
                int halfBorder = _config.Border / 2;
                if (borderIsOdd)
                {
                    ++halfBorder;
                }

                //we need to downsample this image, setup a new texture for this.
                addMe = new UnityEngine.Texture2D(destTextureWidth, destTextureHeight,
                    UnityEngine.TextureFormat.RGBA32, false);
                UnityEngine.Color32[] pixels = addMe.GetPixels32();
                int y;
                for (int p = 0; p < destTextureWidth * destTextureHeight; ++p)
                {
                    //must have alpha = 0 or we don't know how to scale this image up.
                    pixels[p] = new UnityEngine.Color32(0, 0, 0, 0);
                }

                if (w == source.width && h == source.height)
                {
                    UnityEngine.Color32[] sourcePixels = source.GetPixels32();

                    // y is the flat index of the first image pixel, halfBorder rows and halfBorder
                    // columns in; skipping Border pixels after each source row lands on the same
                    // column of the next row.
                    y = halfBorder + (halfBorder*destTextureWidth);
                    int borderStride = _config.Border;
                    int sourceIdx = 0;

                    //upload source rows into our target.
                    for (int x = 0; x < source.height; ++x)
                    {
                        for (int j = 0; j < source.width; ++j)
                        {
                            pixels[y++] = sourcePixels[sourceIdx++];
                        }
                        y += borderStride;
                    }

                    addMe.SetPixels32(pixels);
                }
                else
                {
                    //the image needs resizing, sample the source bilinearly
                    //at the center of each target pixel.

                    addMe.SetPixels32(pixels);
                    // Samples sit at pixel centres in 0..1 UV space: for w = 4 the x coordinates
                    // are 0.125, 0.375, 0.625 and 0.875.
                    float yi = (1.0f / h) * 0.5f;
                    float stepX = 1.0f / w;
                    float stepY = 1.0f / h;

                    for (y = 0; y < h; ++y)
                    {
                        float xi = (1.0f / w) * 0.5f;
                        for (int x = 0; x < w; ++x)
                        {
                            addMe.SetPixel(halfBorder + x, halfBorder + y, source.GetPixelBilinear((float)xi, (float)yi));
                            xi += stepX;
                        }
                        yi += stepY;
                    }
                }
            }

            bool success = false;
            int i;
            // Pages are tried in creation order, so earlier pages keep filling their gaps before a
            // new page is opened.
            for (i = 0; i < _atlasPages.Count; ++i)
            {
                success = _atlasPages[i].AddSprite(addMe, name);
                if (success)
                {
                    _spriteNameToPage[name] = i;
                    break;
                }
            }

            if (!success)
            {
                _atlasPages.Add(
                    new AtlasPage(
                        _config.AtlasMakerFactory.CreateAtlasMaker(_config.AtlasPageSize),
                        _config.FixLimit));
                success = _atlasPages[_atlasPages.Count - 1].AddSprite(addMe, name);
                if (success)
                {
                    _spriteNameToPage[name] = _atlasPages.Count - 1;
                }
            }
            return success;
        }

        public AtlasSprite GetSpriteData(string name)
        {
            if (_spriteNameToPage.ContainsKey(name))
            {
                if (_config.Border == 0)
                {
                    return _atlasPages[_spriteNameToPage[name]].GetSpriteData(name);
                }

                //if the border is > 0, we need to modify the returned
                //rect to account for it.

                AtlasSprite d = _atlasPages[_spriteNameToPage[name]].GetSpriteData(name);
                SpriteRect orig = d.Placement;

                // The stored rect covers the padded image, so it moves in by the same rounded-up
                // half border and shrinks by the whole border: a 130-wide placement at x 10 with
                // Border 2 becomes 128 wide at x 11.
                int halfBorder = _config.Border / 2;
                if ((_config.Border & 1) == 1)
                {
                    ++halfBorder;
                }

                return new AtlasSprite(
                    new SpriteRect(orig.X + halfBorder, orig.Y + halfBorder,
                        orig.Width - _config.Border, orig.Height - _config.Border),
                    d.Texture);
            }

            return null;
        }

        #region IDISPOSABLE

        /// <summary>
        /// Disposes each page's maker and nulls both collections, so the group must not be used
        /// afterward.
        /// </summary>
        public void Dispose()
        {
            if (_atlasPages != null)
            {
                for (int i = 0; i < _atlasPages.Count; ++i)
                {
                    _atlasPages[i].Dispose();
                }
            }
            _atlasPages = null;
            _spriteNameToPage = null;
        }
        #endregion
    }
}
