/*
 * Persists two game settings, the default language and a battle speed index, under prefixed
 * PlayerPrefs keys; the setters only stage values, and Save flushes them.
 */
using UnityEngine;
using Branevia.Pepe.Core.Storage.PersistenceServices;

namespace Branevia.Pepe.Core.Storage.DataProvider
{
    public class GameConfigDataProvider : IGameConfigDataProvider
    {
        public GameConfigDataProvider() { }

        public void Save()
        {
            PlayerPrefsPersistenceService.Save();
        }

        /// <summary>
        /// After this the getters fall back to null and 0.
        /// </summary>
        public void DeleteAll()
        {
            PlayerPrefsPersistenceService.DeleteSavedData(EPersistentDataKey.ConfigDefaultLanguage);
            PlayerPrefsPersistenceService.DeleteSavedData(EPersistentDataKey.ConfigBattleSpeed);
        }

        public void SetDefaultLanguage(string defaultLanguage)
        {
            PlayerPrefsPersistenceService.SetString(EPersistentDataKey.ConfigDefaultLanguage, defaultLanguage);
        }

        public string GetDefaultLanguage()
        {
            // Returns null when no language has been stored, since no default is passed.
            return PlayerPrefsPersistenceService.GetString(EPersistentDataKey.ConfigDefaultLanguage);
        }

        public int GetBattleSpeed()
        {
            // Returns 0 when no speed has been stored.
            return PlayerPrefsPersistenceService.GetInt(EPersistentDataKey.ConfigBattleSpeed);
        }

        public void SetBattleSpeed(int speedIndex)
        {
            PlayerPrefsPersistenceService.SetInt(EPersistentDataKey.ConfigBattleSpeed, speedIndex);
        }
    }
}
