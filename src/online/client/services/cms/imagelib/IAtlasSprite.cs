/*
 * Sized sprite wrapping a native object; it is disposable, so holders must dispose of it.
 */
using System;

namespace online.client.services.cms.imagelib {
  public interface IAtlasSprite : IDisposable {
    int Width { get; }

    int Height { get; }

    object Native { get; }
  }
}
