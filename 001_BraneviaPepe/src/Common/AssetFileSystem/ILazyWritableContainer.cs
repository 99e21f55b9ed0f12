/*
 * Gives a dictionary enumerator and writes one key-value pair into a StringBuilder, so serializing
 * can go entry by entry.
 */
using System.Collections.Generic;
using System.Text;

namespace Branevia.Pepe.Common.AssetFileSystem
{
	public interface ILazyWritableContainer<TK, TV>
	{
        void SerializeCurrent( KeyValuePair<TK, TV> current, StringBuilder sb );
        Dictionary<TK, TV>.Enumerator GetContentEnumerator();
	}
}
