/*
 * Key-value storage of ints and strings, where each read takes a fallback default.
 */
using System;

namespace Uniject
{
    public interface IStorage
    {
        int GetInt(String key, int defaultValue);
        void SetInt(String key, int value);
        String GetString(String key, String defaultValue);
        void SetString(String key, String val);
    }
}
