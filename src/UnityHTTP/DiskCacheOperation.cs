/*
 * Holds the outcome flags and the request for one disk-cache lookup.
 */
namespace UnityHTTP
{
    public class DiskCacheOperation
    {
        public bool				isDone;
        public bool				fromCache;
        public Request			request;
    }

}
