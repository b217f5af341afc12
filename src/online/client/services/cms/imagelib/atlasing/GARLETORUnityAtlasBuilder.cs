/*
 * A factory owns one atlas group and one texture-to-material map, and every builder it creates
 * shares both, so sprites from all builders land in the same pages. CreateSprite decodes image
 * bytes into a wrapped texture. A builder's AddSprite packs that texture and makes one material
 * per page texture. SetUITextureById then points a UI texture at that material with UVs for the
 * sprite's rectangle.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace online.client.services.cms.imagelib.atlasing
{
    /* GARLETORAtlasMakerLegacyWrapper, and GARLETORAtlasMakerLegacyWrapperSprite are wrappers
     * that expose AtlasGroup through the IAtlasBuilder API.
     * 
     * AtlasGroup manages the atlas pages and grouping internally. */

    public class GARLETORAtlasMakerLegacyWrapperFactory : IAtlasBuilderFactory
    {
        private AtlasGroup _atlasGroup;
        private Dictionary<Texture2D, Material> _materials;

        private GameObject _editorRoot;

        public GARLETORAtlasMakerLegacyWrapperFactory(GameObject editorRoot, AtlasGroupConfig cfg)
        {
            _atlasGroup = new AtlasGroup(cfg);
            _materials = new Dictionary<Texture2D, Material>();
            _editorRoot = null;
        }

        public IAtlasBuilder CreateAtlasBuilder(int w, int h)
        {
            return new GARLETORAtlasMakerLegacyWrapper(_atlasGroup, _materials, w, h, _editorRoot);
        }

        public IAtlasSprite CreateSprite(byte[] imageData)
        {
            Texture2D tex = new Texture2D(2, 2);
            // LoadImage decodes PNG or JPG bytes and resizes the texture to match the image.
            tex.LoadImage(imageData);
            return new GARLETORAtlasMakerLegacyWrapperSprite(tex);
        }
    }

    public class GARLETORAtlasMakerLegacyWrapper : IAtlasBuilder
    {
        public int Width { get { return _width; } }
        public int Height { get { return _height; } }

        private int _width;
        private int _height;
        private AtlasGroup _atlasGroup;
        private Dictionary<Texture2D, Material> _matmap;
        private Shader _shader;

        public GARLETORAtlasMakerLegacyWrapper(
            AtlasGroup g,
            Dictionary<Texture2D, Material> matmap,
            int w, int h,
            GameObject editorRoot)
        {
            _width = w;
            _height = h;
            _atlasGroup = g;
            _matmap = matmap;

            _shader = Shader.Find("Unlit/UIAlphaBlendNoDepthTest");
        }

        public void AddSprite(string name, IAtlasSprite sprite)
        {
            // Native must hold a Texture2D, as CreateSprite produces, or the cast throws.
            Texture2D tex = (Texture2D)sprite.Native;
            // The add result is ignored; a name that no page holds looks up as null and gets no
            // material.
            _atlasGroup.AddSprite(tex, name);
            AtlasSprite data = _atlasGroup.GetSpriteData(name);

            // Materials are keyed by page texture, so only the first sprite on each page makes
            // one, named by the count so far: the third page texture seen gets GARLETORAtlasMat2.
            if (data != null && !_matmap.ContainsKey(data.Texture))
            {
                Material mat = new Material(_shader);
                mat.name = "GARLETORAtlasMat" + _matmap.Count;
                mat.mainTexture = data.Texture;
                _matmap[data.Texture] = mat;
            }
        }

        public bool HasSprite(string name)
        {
            AtlasSprite data = _atlasGroup.GetSpriteData(name);
            return data != null;
        }

        public void SetUITextureById(string id, UITexture container)
        {
            if (container != null)
            {
                // id must name a placed sprite whose page has a material, because both lookups are
                // used unchecked.
                AtlasSprite sprData = _atlasGroup.GetSpriteData(id);
                Texture2D tex = sprData.Texture;
                float w = tex.width;
                float h = tex.height;
                container.material = _matmap[tex];
                container.mainTexture = tex; //NGUI hack, old published ngui doesn't open up this property
                // UVs are pixel coordinates divided by page size: a 128-wide placement at x 256 on
                // a 1024 page gives u 0.25 and width 0.125.
                container.uvRect = new Rect(sprData.Placement.X / w,
                    sprData.Placement.Y / h,
                    sprData.Placement.Width / w,
                    sprData.Placement.Height / h);
                container.MarkAsChanged();
            }
        }

        #region IDISPOSABLE

        public void Dispose()
        {
            return;
        }
        #endregion
    }

    /// <summary>
    /// Owns its decoded texture and destroys it on Dispose, nulling the field so a second call does
    /// nothing.
    /// </summary>
    public class GARLETORAtlasMakerLegacyWrapperSprite : IDisposable, IAtlasSprite
    {
        private Texture2D _texture;

        public GARLETORAtlasMakerLegacyWrapperSprite(Texture2D tex)
        {
            _texture = tex;
        }

        #region IATLASSPRITE
        public int Width { get { return _texture.width; } }
        public int Height { get { return _texture.height; } }
        public object Native { get { return _texture; } }
        #endregion

        #region IDISPOSABLE
        public void Dispose()
        {
            if (_texture != null)
            {
                UnityEngine.Object.Destroy(_texture);
                _texture = null;
            }
        }
        #endregion
    }
}
