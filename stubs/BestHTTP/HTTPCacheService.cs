// Stand-in for the Best HTTP plug-in: a small replacement written from the launcher's calls, not the real library.
// The plug-in keeps a disk cache of replies; no job here needs one, so nothing is cached and there is nothing to
// maintain. The names keep the plug-in's own spelling.
using System;

namespace BestHTTP.Caching
{
    public class HTTPCacheMaintananceParams
    {
        public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
        {
        }
    }

    public static class HTTPCacheService
    {
        public static int GetCacheEntityCount()
        {
            return 0;
        }

        public static ulong GetCacheSize()
        {
            return 0;
        }

        public static void BeginMaintainence(HTTPCacheMaintananceParams maintananceParam)
        {
        }
    }
}
