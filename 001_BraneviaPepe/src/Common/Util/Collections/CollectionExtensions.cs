using System.Collections.Generic;
using System.Linq;

namespace Branevia.Pepe.Common.Util.Collections
{
    public static class CollectionExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            return source == null || !source.Any();
        }
    }
}
