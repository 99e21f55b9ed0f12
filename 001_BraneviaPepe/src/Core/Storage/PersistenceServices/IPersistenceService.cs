/*
 * Key-value persistence indexed by EPersistentDataKey, with int, string and object setters and
 * getters; getters take a default of 0 or null unless given, and Save is a separate call.
 */
namespace Branevia.Pepe.Core.Storage.PersistenceServices
{
    public interface IPersistenceService
    {
        bool HasSavedData(EPersistentDataKey dataKey);
		void DeleteSavedData(EPersistentDataKey dataKey);

        void SetInt(EPersistentDataKey dataKey, int value);
        void SetString(EPersistentDataKey dataKey, string value);
        void SetObject(EPersistentDataKey dataKey, object value);

        int GetInt(EPersistentDataKey dataKey, int defaultValue = 0);
        string GetString(EPersistentDataKey dataKey, string defaultValue = null);
        object GetObject(EPersistentDataKey dataKey, object defaultValue = null);

        void Save();
    }
}
