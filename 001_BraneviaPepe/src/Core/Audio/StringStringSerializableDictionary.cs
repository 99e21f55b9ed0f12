/*
 * A non-generic string-to-string form of SerializableDictionary, marked as serializable.
 */
using System;
using Branevia.DataStructures;

namespace Branevia.Pepe.Core.Audio
{
    [Serializable]
    public class StringStringSerializableDictionary : SerializableDictionary<string, string>
    {
    }
}
