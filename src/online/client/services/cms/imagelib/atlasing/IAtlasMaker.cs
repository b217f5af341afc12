/*
 * Packs Texture2D sources into an atlas, reports its usage and returns sprite data by name.
 */
using System;
using UnityEngine;

namespace online.client.services.cms.imagelib.atlasing {
  public interface IAtlasMaker : IDisposable {
    AtlasSprite GetSpriteData (string name);

    bool AddSprite (Texture2D source, string name);

    float GetUsage ();

    void Fix ();
  }
}
