/*
 * Contract for a cache of objects by string key, with optional expiry, removal, membership test,
 * count and compaction by a percentage.
 */
using System;

namespace SingingTool.Library.Cache
{
    public interface ICache
    {
        void Set(string key, object data, TimeSpan expireIn);
        void Set(string key, object data);
        object Get(string key);
        bool Remove(string key);
        bool Contains(string key);
        long GetCount();
        void Compact(float percentage);
    }
}
