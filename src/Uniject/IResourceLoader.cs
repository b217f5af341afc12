/*
 * Opens a text resource by its path and returns a TextReader over it.
 */
using System;
using System.IO;

namespace Uniject
{
    public interface IResourceLoader
    {
        TextReader openTextFile(String path);
    }
}
