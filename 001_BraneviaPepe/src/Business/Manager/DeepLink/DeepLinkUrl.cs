/*
 * A parsed deep link: the raw string is kept next to the host, the path segments, the query
 * key-value pairs and the fragment.
 */
using System.Collections.Generic;

namespace Branevia.Pepe.Business.Manager.DeepLink
{
    public struct DeepLinkUrl
    {
        public string RawLink;
        public string Host;
        public List<string> Path;
        public Dictionary<string, string> Query;
        public string Fragment;
    }
}
