using System;
using System.Collections.Generic;
using UnityEngine;

namespace online.client.services.cms.imagelib.atlasing
{
    public class BinarySearchAtlasMaker : IDisposable, IAtlasMaker
    {
        private class FindReturn
        {
            public SpriteRect Rect;
            public int AreaTaken;

            public FindReturn(
                SpriteRect rect,
                int area)
            {
                Rect = rect;
                AreaTaken = area;
            }
        }

        private class Cell
        {
            public Cell[] Children;

            public ushort X;
            public ushort Y;
            public ushort Width;
            public ushort Height;

            public Cell(ushort x, ushort y,
                        ushort width, ushort height)
            {
                Children = null;

                X = x;
                Y = y;
                Width = width;
                Height = height;
            }

            public SpriteRect FindTarget(ushort width, ushort height)
            {
                //early-out check.
                if (width > Width || height > Height)
                {
                    return null;
                }

                if (Children != null)
                {
                    //let our children have a shot to find room.
                    SpriteRect ret = Children[0].FindTarget(width, height);
                    if (ret != null)
                    {
                        return ret;
                    }
                    return Children[1].FindTarget(width, height);
                }

                //we have no children, try to see if we fit.
                if (width == Width && height == Height)
                {
                    //this cell is the right fit! take it all and
                    //lets get out of here.
                    ushort oldWidth = Width;
                    ushort oldHeight = Height;
                    Width = 0;
                    Height = 0;
                    return new SpriteRect(X, Y, oldWidth, oldHeight);
                }

                //we have to split. use the wastage to determine
                //whether to split horizontal or vertical.
                ushort newWidth = (ushort)(Width - width);
                ushort newHeight = (ushort)(Height - height);

                //split along the axis with the larger wastage.
                if (newWidth > newHeight)
                {
                    Children = new Cell[2];
                    //left-equal vertical split
                    Children[0] = new Cell(X, Y, width, Height);
                    Children[1] = new Cell((ushort)(X + width), Y, newWidth, Height);
                }
                else
                {
                    Children = new Cell[2];
                    //top-equal horizontal split.
                    Children[0] = new Cell(X, Y, Width, height);
                    Children[1] = new Cell(X, (ushort)(Y + height), Width, newHeight);
                }
                return Children[0].FindTarget(width, height);
            }
        }

        private Dictionary<string, SpriteRect> _members;

        private int _size;

        private Texture2D _texture;
        private int _areaUsage;
        private bool _fixed;

        private Cell _rootCell;

        private bool _nativeUploads;

        public BinarySearchAtlasMaker(int size)
        {
            _size = size;
            _members = new Dictionary<string, SpriteRect>();
            _rootCell = new Cell(0, 0, (ushort)_size, (ushort)_size);
        }

        public AtlasSprite GetSpriteData(string name)
        {
            if (_members.ContainsKey(name))
            {
                return new AtlasSprite(_members[name], _texture);
            }
            return null;
        }

        //adds the specified texture to the atlas.
        public bool AddSprite(Texture2D source, string name)
        {
            if (_fixed)
            {
                //we already did fix(), skip sprites that don't
                //fit because we know fix() got called from running
                //out of space.
                return false;
            }

            int remainingArea = (_size * _size) - _areaUsage;
            if (source.width * source.height > remainingArea)
            {
                //doesn't fit, quick out.
                return false;
            }

            //try to see if we have space for this sprite.
            SpriteRect rect = _rootCell.FindTarget((ushort)source.width, (ushort)source.height);
            if (rect == null)
            {
                return false; //this image didn't fit.
            }

            if (_texture == null)
            {
                //setup the underlying target.
                _texture = new Texture2D(_size, _size, TextureFormat.RGBA32, false);
                if (_texture == null)
                {
                    return false;
                }

                #region IOS_GLTEXSUBIMAGE2D_WORKAROUND

                //Init everything to alpha=0
                Color32[] texData = _texture.GetPixels32();
                for (int i = 0; i < _size * _size; ++i)
                {
                    texData[i] = new Color32((byte)0, (byte)0, (byte)0, (byte)0);
                }
                _texture.SetPixels32(texData);

                _nativeUploads = GARLETORNativeHelpers.Instance().Connected();
                if (_nativeUploads)
                {
                    _texture.Apply(false, true);
                }
                #endregion IOS_GLTEXSUBIMAGE2D_WORKAROUND
            }

            //transfer child texture into the translated rect.
            _members[name] = rect;
            if (_nativeUploads)
            {
                GARLETORNativeHelpers.Instance().GLTexSubImage2DAsync(
                    _texture.GetNativeTexturePtr(),
                    0,
                    rect.X, rect.Y, rect.Width, rect.Height,
                    source.GetPixels32()
                );
            }
            else
            {
                _texture.SetPixels32(rect.X, rect.Y, rect.Width, rect.Height, source.GetPixels32());
                _texture.Apply();
            }
            _areaUsage += source.width * source.height;
            return true;
        }

        public float GetUsage()
        {
            return (float)_areaUsage * 100.0f / (_size * _size);
        }

        public void Fix()
        {
            if (!_nativeUploads)
            {
                //texture is final. mark it as no longer readable
                //so it can't be edited any more.
                _fixed = true;
                //no more placements, release the search tree.
                _rootCell = null;
                _texture.Apply(false, true);
            }
        }

        #region IDISPOSABLE

        public void Dispose()
        {
            UnityEngine.Object.Destroy(_texture);
            _rootCell = null;
            _texture = null;
        }
        #endregion
    }
}
