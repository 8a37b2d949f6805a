// Stand-in for the Best HTTP plug-in: a small replacement written from the launcher's calls, not the real library.
// Holds the one HttpClient that every request uses; its default handler honours the standard proxy variables.
using System.Net.Http;

namespace BestHTTP
{
    public static class HTTPManager
    {
        internal static readonly HttpClient Client = new HttpClient();

        // The shared client is ready from the start, so there is nothing more to set up.
        public static void Setup()
        {
        }
    }
}
