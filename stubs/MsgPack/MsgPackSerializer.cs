// Stand-in for the MsgPack serializer and its MessagePackMember attribute, encoding handed on to the MessagePack package; see README.md.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MessagePack;
using MessagePack.Resolvers;

namespace Cymetec.Platform.MessagePack
{
    /// <summary>Marks a member that is serialized, at position Id of the object's array.</summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class MessagePackMemberAttribute : Attribute
    {
        public MessagePackMemberAttribute(int id)
        {
            Id = id;
        }

        public int Id { get; private set; }
    }

    /// <summary>
    /// An object with MessagePackMember members is written as an array ordered by member id;
    /// dictionaries as maps, lists as arrays, the rest as MessagePack values.
    /// </summary>
    public static class MsgPackSerializer
    {
        private static readonly MessagePackSerializerOptions Options =
            MessagePackSerializerOptions.Standard.WithResolver(ContractlessStandardResolver.Instance);

        public static byte[] SerializeObject(object obj)
        {
            return MessagePackSerializer.Serialize<object>(ToTree(obj), Options);
        }

        public static T Deserialize<T>(byte[] data)
        {
            return (T)FromTree(MessagePackSerializer.Deserialize<object>(data, Options), typeof(T));
        }

        private static List<KeyValuePair<int, MemberInfo>> Members(Type type)
        {
            return type.GetMembers(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(m => m is PropertyInfo || m is FieldInfo)
                .Select(m => new KeyValuePair<int, MemberInfo>(m.GetCustomAttribute<MessagePackMemberAttribute>() == null ? -1 : m.GetCustomAttribute<MessagePackMemberAttribute>().Id, m))
                .Where(p => p.Key >= 0)
                .ToList();
        }

        private static object ToTree(object value)
        {
            if (value == null || value is string || value is byte[] || value.GetType().IsPrimitive || value is decimal)
            {
                return value;
            }
            if (value is Enum)
            {
                return Convert.ToInt64(value, CultureInfo.InvariantCulture);
            }
            var dictionary = value as IDictionary;
            if (dictionary != null)
            {
                var map = new Dictionary<object, object>();
                foreach (DictionaryEntry entry in dictionary)
                {
                    map[ToTree(entry.Key)] = ToTree(entry.Value);
                }
                return map;
            }
            var members = Members(value.GetType());
            if (members.Count > 0)
            {
                var array = new object[members.Max(p => p.Key) + 1];
                foreach (var p in members)
                {
                    var property = p.Value as PropertyInfo;
                    array[p.Key] = ToTree(property != null ? property.GetValue(value) : ((FieldInfo)p.Value).GetValue(value));
                }
                return array;
            }
            var list = value as IEnumerable;
            if (list != null)
            {
                return list.Cast<object>().Select(ToTree).ToArray();
            }
            return value;
        }

        private static object FromTree(object tree, Type type)
        {
            if (tree == null)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type == typeof(object) || type.IsInstanceOfType(tree) && !(tree is object[]))
            {
                return tree;
            }
            Type nullable = Nullable.GetUnderlyingType(type);
            if (nullable != null)
            {
                return FromTree(tree, nullable);
            }
            if (type.IsEnum)
            {
                return Enum.ToObject(type, Convert.ToInt64(tree, CultureInfo.InvariantCulture));
            }
            if (type.IsPrimitive || type == typeof(string) || type == typeof(decimal))
            {
                return Convert.ChangeType(tree, type, CultureInfo.InvariantCulture);
            }
            var map = tree as IDictionary;
            if (map != null && typeof(IDictionary).IsAssignableFrom(type))
            {
                var args = type.IsGenericType ? type.GetGenericArguments() : new[] { typeof(object), typeof(object) };
                var result = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in map)
                {
                    result[FromTree(entry.Key, args[0])] = FromTree(entry.Value, args[1]);
                }
                return result;
            }
            var array = tree as object[];
            if (array == null)
            {
                throw new InvalidOperationException("Cannot read a " + type.Name + " from " + tree.GetType().Name);
            }
            if (type.IsArray)
            {
                var result = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    result.SetValue(FromTree(array[i], type.GetElementType()), i);
                }
                return result;
            }
            var members = Members(type);
            if (members.Count == 0 && typeof(IList).IsAssignableFrom(type))
            {
                var element = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                var result = (IList)Activator.CreateInstance(type);
                foreach (var item in array)
                {
                    result.Add(FromTree(item, element));
                }
                return result;
            }
            var instance = Activator.CreateInstance(type, true);
            foreach (var p in members.Where(p => p.Key < array.Length))
            {
                var property = p.Value as PropertyInfo;
                if (property != null)
                {
                    property.SetValue(instance, FromTree(array[p.Key], property.PropertyType));
                }
                else
                {
                    var field = (FieldInfo)p.Value;
                    field.SetValue(instance, FromTree(array[p.Key], field.FieldType));
                }
            }
            return instance;
        }
    }
}
