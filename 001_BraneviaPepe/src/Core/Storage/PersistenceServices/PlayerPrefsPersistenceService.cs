/*
 * Wraps Unity PlayerPrefs in static helpers that prefix every key with the configured environment
 * prefix and an underscore, so different environments keep separate values on one device. Enum
 * keys and string keys use the same format, so a string key equal to an enum member's name
 * addresses the same entry. Bools are stored as ints and objects as strings produced by
 * ByteArrayConverter. Writes are flushed only by Save.
 */
using UnityEngine;
using Branevia.Pepe.Business.Manager.Data;
using Branevia.Pepe.Common.Util;

namespace Branevia.Pepe.Core.Storage.PersistenceServices
{

    public class PlayerPrefsPersistenceService
    {
        private static string GetKey(EPersistentDataKey dataKey)
        {
            // Concatenation turns the enum into its member name: prefix P and AccountOwner give
            // the key "P_AccountOwner".
            return PepeServiceConfiguration.Instance.EnvironmentPrefix + "_" + dataKey;
        }

        private static string GetKey(string dataKey)
        {
            return PepeServiceConfiguration.Instance.EnvironmentPrefix + "_" + dataKey;
        }

        public static bool HasSavedData(EPersistentDataKey dataKey)
        {
            return PlayerPrefs.HasKey(GetKey(dataKey));
        }

        public static bool HasSavedDataByString(string dataKey)
        {
            return PlayerPrefs.HasKey(GetKey(dataKey));
        }

        public static void DeleteSavedData(EPersistentDataKey dataKey)
        {
            // Deletion is skipped when the key is absent.
            if(HasSavedData(dataKey))
            {
                PlayerPrefs.DeleteKey(GetKey(dataKey));
            }
        }

        public static void SetInt(EPersistentDataKey dataKey, int value)
        {
            PlayerPrefs.SetInt(GetKey(dataKey), value);
        }

        public static void SetIntByString(string key, int value)
        {
            PlayerPrefs.SetInt(GetKey(key), value);
        }

        public static void SetBool(EPersistentDataKey dataKey, bool value)
        {
            // true is stored as 1 and false as 0.
            PlayerPrefs.SetInt(GetKey(dataKey), value ? 1 : 0);
        }

        public static void SetString(EPersistentDataKey dataKey, string value)
        {
            PlayerPrefs.SetString(GetKey(dataKey), value);
        }

        // Save an object by serialized to string.
        public static void SetObject(EPersistentDataKey dataKey, object value)
        {
            // A null value is ignored, leaving any earlier stored object in place.
            if(value == null)
            {
                return;
            }

            byte[] serializedData = ByteArrayConverter.ObjectToByteArray(value);
            string serializedStr = ByteArrayConverter.ByteArrayToString(serializedData);
            PlayerPrefs.SetString(GetKey(dataKey), serializedStr);
        }

        public static int GetInt(EPersistentDataKey dataKey, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(GetKey(dataKey), defaultValue);
        }

        public static int GetIntByString(string key, int defaultValue = 0)
        {
            return PlayerPrefs.GetInt(GetKey(key), defaultValue);
        }

        public static bool GetBool(EPersistentDataKey dataKey, bool defaultValue = false)
        {
            // Any stored value above 0 reads as true; 0 or a negative value reads as false.
            return PlayerPrefs.GetInt(GetKey(dataKey), defaultValue ? 1 : 0) > 0;
        }

        public static string GetString(EPersistentDataKey dataKey, string defaultValue = null)
        {
            return PlayerPrefs.GetString(GetKey(dataKey), defaultValue);
        }

        public static object GetObject(EPersistentDataKey dataKey, object defaultValue = null)
        {
            string serializedStr = PlayerPrefs.GetString(GetKey(dataKey));
            // A missing key and an empty stored string both yield defaultValue; otherwise the
            // string is converted back through ByteArrayConverter.
            if(string.IsNullOrEmpty(serializedStr))
            {
                return defaultValue;
            }

            byte[] serializedData = ByteArrayConverter.StringToByteArray(serializedStr);
            return ByteArrayConverter.ByteArrayToObject(serializedData);
        }

        public static void Save()
        {
            PlayerPrefs.Save();
        }
    }
}
