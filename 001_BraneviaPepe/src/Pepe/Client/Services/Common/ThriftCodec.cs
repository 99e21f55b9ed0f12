/*
 * Encodes and decodes Thrift binary-protocol structs by reflection. Every public instance property
 * marked with ThriftFieldAttribute becomes a field, with its id taken from the attribute and its
 * wire type derived from the property's declared CLR type. ThriftStruct subclasses route
 * TBase.WriteAsync and ReadAsync into WriteStructAsync and ReadStructAsync. These walk a per-type
 * field table sorted by id and recurse through WriteValueAsync and ReadValueAsync for nested
 * structs, lists, sets and maps. Serialize, Deserialize and Fill wrap that work in an in-memory
 * transport and block on the async calls. The field tables live in one static dictionary that is
 * built lazily under a lock and never emptied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Thrift;
using Thrift.Protocol;
using Thrift.Protocol.Entities;
using Thrift.Protocol.Utilities;
using Thrift.Transport.Client;

namespace Pepe.Client.Services.Common
{
    /// <summary>
    /// Gives a property of a Thrift struct its field id on the wire.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class ThriftFieldAttribute : Attribute
    {
        /// <summary>
        /// Written in each field header and matched against incoming headers on read. Nothing
        /// checks that ids are unique within a struct: with duplicates, both properties are
        /// written, but only the first in id order is filled on read.
        /// </summary>
        public readonly short Id;

        public ThriftFieldAttribute(short id)
        {
            Id = id;
        }
    }

    /// <summary>
    /// Base of every transport struct: reads and writes itself through the shared codec.
    /// </summary>
    public abstract class ThriftStruct : TBase
    {
        /// <summary>
        /// Lets any subclass satisfy TBase with no per-type code, because the codec reflects over
        /// the runtime type; adding an attributed property is enough to put it on the wire.
        /// </summary>
        public Task WriteAsync(TProtocol oprot, CancellationToken cancellationToken)
        {
            return ThriftCodec.WriteStructAsync(this, oprot, cancellationToken);
        }

        /// <summary>
        /// Reads into this existing instance, so properties whose ids never appear keep whatever
        /// values they already had.
        /// </summary>
        public Task ReadAsync(TProtocol iprot, CancellationToken cancellationToken)
        {
            return ThriftCodec.ReadStructAsync(this, iprot, cancellationToken);
        }
    }

    /// <summary>
    /// The one binary Thrift reader/writer of the client library: it encodes any struct whose
    /// properties carry a <see cref="ThriftFieldAttribute"/>, by reflection over those properties.
    /// Supported field types: bool, sbyte, short, int, long, double, string, byte[], enums (i32),
    /// structs, List, HashSet/THashSet and Dictionary of those, and nullable value types.
    /// </summary>
    public static class ThriftCodec
    {
        /// <summary>
        /// One reflected field, computed once per struct type by GetFields. Its wire type comes
        /// from the declared property type, not from the value held at write time.
        /// </summary>
        private class ThriftFieldInfo
        {
            public short Id;
            public PropertyInfo Property;
            public TType Type;
        }

        /// <summary>
        /// Keyed by the struct's runtime type and filled on first use. Every access goes through
        /// the lock in GetFields, since Dictionary is not thread-safe.
        /// </summary>
        private static readonly Dictionary<Type, ThriftFieldInfo[]> FieldCache = new Dictionary<Type, ThriftFieldInfo[]>();

        /// <summary>
        /// Returns an empty array for null, since nothing is written; otherwise the buffer starts
        /// at 1024 bytes and grows as the struct is written.
        /// </summary>
        public static byte[] Serialize(TBase value)
        {
            using (var transport = new TMemoryBufferTransport(new TConfiguration(), 1024))
            using (var protocol = new TBinaryProtocol(transport))
            {
                if (value != null)
                {
                    // Blocks on the async write; GetAwaiter().GetResult() rethrows the original
                    // exception rather than an AggregateException.
                    value.WriteAsync(protocol, CancellationToken.None).GetAwaiter().GetResult();
                }

                // Copies exactly transport.Length bytes, the amount written, out of the
                // transport's buffer.
                var bytes = new byte[transport.Length];
                Array.Copy(transport.GetBuffer(), bytes, bytes.Length);
                return bytes;
            }
        }

        /// <summary>
        /// The TBase constraint does not require a parameterless constructor, so an interface,
        /// abstract or constructor-less T fails at run time inside Deserialize(Type, byte[]).
        /// </summary>
        public static T Deserialize<T>(byte[] data) where T : TBase
        {
            return (T)Deserialize(typeof(T), data);
        }

        /// <summary>
        /// Builds a new instance of the given struct type and fills it from the bytes; empty or
        /// missing bytes give a struct with its defaults.
        /// </summary>
        public static object Deserialize(Type type, byte[] data)
        {
            var value = Activator.CreateInstance(type);
            // A type that does not implement TBase comes back as a fresh instance, and its bytes
            // are ignored.
            if (data != null && data.Length > 0 && value is TBase tbase)
            {
                Fill(tbase, data);
            }

            return value;
        }

        /// <summary>
        /// Overwrites only the fields found in the data and leaves the rest of value as it was;
        /// nothing after the struct's stop marker is read.
        /// </summary>
        public static void Fill(TBase value, byte[] data)
        {
            using (var transport = new TMemoryBufferTransport(data, new TConfiguration()))
            using (var protocol = new TBinaryProtocol(transport))
            {
                value.ReadAsync(protocol, CancellationToken.None).GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Emits struct begin, then header, value and field end for each non-null field in
        /// ascending id order, then the stop marker and struct end. The depth counter brackets the
        /// whole struct, and the finally keeps it balanced when a write throws.
        /// </summary>
        public static async Task WriteStructAsync(object value, TProtocol oprot, CancellationToken ct)
        {
            oprot.IncrementRecursionDepth();
            try
            {
                // The binary protocol puts no struct or field names on the wire, so renaming the
                // class or a property leaves the encoding unchanged.
                await oprot.WriteStructBeginAsync(new TStruct(value.GetType().Name), ct);
                foreach (var field in GetFields(value.GetType()))
                {
                    // Null properties are left out entirely. Value-type properties are never null,
                    // so an int holding 0 or a bool holding false is still written.
                    var fieldValue = field.Property.GetValue(value);
                    if (fieldValue == null)
                    {
                        continue;
                    }

                    await oprot.WriteFieldBeginAsync(new TField(field.Property.Name, field.Type, field.Id), ct);
                    // The declared property type, not the value's runtime type, chooses the
                    // encoding, which keeps it consistent with the type already written in the
                    // header.
                    await WriteValueAsync(oprot, field.Property.PropertyType, fieldValue, ct);
                    await oprot.WriteFieldEndAsync(ct);
                }

                await oprot.WriteFieldStopAsync(ct);
                await oprot.WriteStructEndAsync(ct);
            }
            finally
            {
                oprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Reads field headers until the stop marker, fills properties whose id and wire type
        /// match, and skips everything else.
        /// </summary>
        public static async Task ReadStructAsync(object value, TProtocol iprot, CancellationToken ct)
        {
            iprot.IncrementRecursionDepth();
            try
            {
                var fields = GetFields(value.GetType());
                await iprot.ReadStructBeginAsync(ct);
                while (true)
                {
                    var tfield = await iprot.ReadFieldBeginAsync(ct);
                    if (tfield.Type == TType.Stop)
                    {
                        break;
                    }

                    // Linear search over the sorted table; with duplicate ids, the first entry
                    // wins.
                    var field = fields.FirstOrDefault(f => f.Id == tfield.ID);
                    // All three conditions must hold. For example, an int property (I32) that
                    // arrives as I64 is skipped and keeps its old value, and a property typed as
                    // the TBase interface is always skipped.
                    if (field != null && field.Type == tfield.Type && CanCreate(field.Property.PropertyType))
                    {
                        field.Property.SetValue(value, await ReadValueAsync(iprot, field.Property.PropertyType, ct));
                    }
                    else
                    {
                        // SkipAsync consumes the whole value, including nested containers, which
                        // keeps the stream aligned on the next field header.
                        await TProtocolUtil.SkipAsync(iprot, tfield.Type, ct);
                    }

                    await iprot.ReadFieldEndAsync(ct);
                }

                await iprot.ReadStructEndAsync(ct);
            }
            finally
            {
                iprot.DecrementRecursionDepth();
            }
        }

        /// <summary>
        /// Sorting by id makes WriteStructAsync emit fields in ascending id order. TypeOf runs
        /// here, so a struct with an unsupported property type throws on every use, because nothing
        /// is cached for it.
        /// </summary>
        private static ThriftFieldInfo[] GetFields(Type type)
        {
            lock (FieldCache)
            {
                ThriftFieldInfo[] fields;
                if (!FieldCache.TryGetValue(type, out fields))
                {
                    fields = type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                        .Select(p => new { p, a = p.GetCustomAttribute<ThriftFieldAttribute>() })
                        .Where(x => x.a != null)
                        .Select(x => new ThriftFieldInfo { Id = x.a.Id, Property = x.p, Type = TypeOf(x.p.PropertyType) })
                        .OrderBy(f => f.Id)
                        .ToArray();
                    FieldCache[type] = fields;
                }

                return fields;
            }
        }

        /// <summary>
        /// A field typed as an interface (TBase) carries no concrete struct to build, so it is
        /// skipped on read.
        /// </summary>
        private static bool CanCreate(Type type)
        {
            // Only the declared property type is checked, and abstract classes are rejected as
            // well.
            return !type.IsInterface && !type.IsAbstract;
        }

        /// <summary>
        /// Checks run top to bottom, so byte[] maps to String before any collection test. Narrower
        /// types share a wire type: byte with sbyte, float with double, and every enum as I32. For
        /// example, int? unwraps to int and gives I32.
        /// </summary>
        private static TType TypeOf(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(bool)) return TType.Bool;
            if (type == typeof(sbyte) || type == typeof(byte)) return TType.Byte;
            if (type == typeof(short)) return TType.I16;
            if (type == typeof(int) || type.IsEnum) return TType.I32;
            if (type == typeof(long)) return TType.I64;
            if (type == typeof(double) || type == typeof(float)) return TType.Double;
            if (type == typeof(string) || type == typeof(byte[])) return TType.String;
            // These tests walk base classes, so a class deriving from Dictionary, HashSet or List
            // is encoded as that collection.
            if (IsGeneric(type, typeof(Dictionary<,>))) return TType.Map;
            if (IsGeneric(type, typeof(HashSet<>))) return TType.Set;
            if (IsGeneric(type, typeof(List<>))) return TType.List;
            if (typeof(TBase).IsAssignableFrom(type)) return TType.Struct;
            throw new NotSupportedException("ThriftCodec: unsupported field type " + type);
        }

        /// <summary>
        /// Only the base-class chain is walked, never implemented interfaces, so a property
        /// declared as IList&lt;T&gt; or IDictionary&lt;K,V&gt; is not recognized and TypeOf
        /// throws.
        /// </summary>
        private static bool IsGeneric(Type type, Type definition)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == definition)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Precondition: IsGeneric(type, definition) holds, which TypeOf has already ensured for
        /// every caller. For example, a subclass of Dictionary&lt;string, int&gt; yields [string,
        /// int].
        /// </summary>
        private static Type[] ElementTypes(Type type, Type definition)
        {
            var t = type;
            while (!(t.IsGenericType && t.GetGenericTypeDefinition() == definition))
            {
                t = t.BaseType;
            }

            return t.GetGenericArguments();
        }

        /// <summary>
        /// Convert widens byte, enum and float values to the sbyte, int and double the protocol
        /// takes, so an enum member with value 3 goes out as the I32 3.
        /// </summary>
        private static async Task WriteValueAsync(TProtocol oprot, Type type, object value, CancellationToken ct)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (TypeOf(type))
            {
                case TType.Bool: await oprot.WriteBoolAsync((bool)value, ct); break;
                case TType.Byte: await oprot.WriteByteAsync(Convert.ToSByte(value), ct); break;
                case TType.I16: await oprot.WriteI16Async((short)value, ct); break;
                case TType.I32: await oprot.WriteI32Async(Convert.ToInt32(value), ct); break;
                case TType.I64: await oprot.WriteI64Async((long)value, ct); break;
                case TType.Double: await oprot.WriteDoubleAsync(Convert.ToDouble(value), ct); break;
                case TType.String:
                    // Both share the String wire type: byte[] is written as raw binary, and string
                    // as its UTF-8 bytes.
                    if (value is byte[] bytes) await oprot.WriteBinaryAsync(bytes, ct);
                    else await oprot.WriteStringAsync((string)value, ct);
                    break;
                case TType.Struct: await ((TBase)value).WriteAsync(oprot, ct); break;
                case TType.Map:
                {
                    var args = ElementTypes(type, typeof(Dictionary<,>));
                    var map = (IDictionary)value;
                    // The header's key type, value type and count come from the generic arguments
                    // and Count; entries are then written key, value, key, value.
                    await oprot.WriteMapBeginAsync(new TMap(TypeOf(args[0]), TypeOf(args[1]), map.Count), ct);
                    foreach (DictionaryEntry entry in map)
                    {
                        await WriteValueAsync(oprot, args[0], entry.Key, ct);
                        await WriteValueAsync(oprot, args[1], entry.Value, ct);
                    }

                    await oprot.WriteMapEndAsync(ct);
                    break;
                }
                case TType.Set:
                {
                    var element = ElementTypes(type, typeof(HashSet<>))[0];
                    // Copied to a list first so the count is known for the header before any
                    // element is written.
                    var items = ((IEnumerable)value).Cast<object>().ToList();
                    await oprot.WriteSetBeginAsync(new TSet(TypeOf(element), items.Count), ct);
                    foreach (var item in items) await WriteValueAsync(oprot, element, item, ct);
                    await oprot.WriteSetEndAsync(ct);
                    break;
                }
                case TType.List:
                {
                    var element = ElementTypes(type, typeof(List<>))[0];
                    var items = (IList)value;
                    await oprot.WriteListBeginAsync(new TList(TypeOf(element), items.Count), ct);
                    foreach (var item in items) await WriteValueAsync(oprot, element, item, ct);
                    await oprot.WriteListEndAsync(ct);
                    break;
                }
            }
        }

        /// <summary>
        /// Mirrors WriteValueAsync: the declared type chooses what to read and narrows wire values
        /// back, and containers and structs are built with Activator, so they need public
        /// parameterless constructors.
        /// </summary>
        private static async Task<object> ReadValueAsync(TProtocol iprot, Type type, CancellationToken ct)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            switch (TypeOf(type))
            {
                case TType.Bool: return await iprot.ReadBoolAsync(ct);
                case TType.Byte:
                {
                    var b = await iprot.ReadByteAsync(ct);
                    // In an unchecked context the cast reinterprets the signed wire byte, so -1 on
                    // the wire becomes 255.
                    return type == typeof(byte) ? (object)(byte)b : b;
                }
                case TType.I16: return await iprot.ReadI16Async(ct);
                case TType.I32:
                {
                    var i = await iprot.ReadI32Async(ct);
                    // Enum.ToObject accepts values with no named member, so an unknown 99 still
                    // comes back as the enum type.
                    return type.IsEnum ? Enum.ToObject(type, i) : i;
                }
                case TType.I64: return await iprot.ReadI64Async(ct);
                case TType.Double:
                {
                    var d = await iprot.ReadDoubleAsync(ct);
                    return type == typeof(float) ? (object)(float)d : d;
                }
                case TType.String:
                    return type == typeof(byte[]) ? (object)await iprot.ReadBinaryAsync(ct) : await iprot.ReadStringAsync(ct);
                case TType.Struct:
                {
                    var value = (TBase)Activator.CreateInstance(type);
                    await value.ReadAsync(iprot, ct);
                    return value;
                }
                case TType.Map:
                {
                    var args = ElementTypes(type, typeof(Dictionary<,>));
                    // Key and value types come from the declared dictionary type; the header's
                    // types are not compared with them.
                    var map = (IDictionary)Activator.CreateInstance(type);
                    var tmap = await iprot.ReadMapBeginAsync(ct);
                    for (var i = 0; i < tmap.Count; i++)
                    {
                        var key = await ReadValueAsync(iprot, args[0], ct);
                        // Indexer assignment, so a key repeated on the wire keeps its last value
                        // instead of throwing.
                        map[key] = await ReadValueAsync(iprot, args[1], ct);
                    }

                    await iprot.ReadMapEndAsync(ct);
                    return map;
                }
                case TType.Set:
                {
                    var element = ElementTypes(type, typeof(HashSet<>))[0];
                    var set = Activator.CreateInstance(type);
                    // HashSet<T> has no non-generic add method, so Add is found by reflection; a
                    // duplicate element makes Add return false and is dropped.
                    var add = type.GetMethod("Add", new[] { element });
                    var tset = await iprot.ReadSetBeginAsync(ct);
                    for (var i = 0; i < tset.Count; i++) add.Invoke(set, new[] { await ReadValueAsync(iprot, element, ct) });
                    await iprot.ReadSetEndAsync(ct);
                    return set;
                }
                // TypeOf throws for anything it does not map, so only List reaches this branch.
                default:
                {
                    var element = ElementTypes(type, typeof(List<>))[0];
                    var list = (IList)Activator.CreateInstance(type);
                    var tlist = await iprot.ReadListBeginAsync(ct);
                    for (var i = 0; i < tlist.Count; i++) list.Add(await ReadValueAsync(iprot, element, ct));
                    await iprot.ReadListEndAsync(ct);
                    return list;
                }
            }
        }
    }
}
