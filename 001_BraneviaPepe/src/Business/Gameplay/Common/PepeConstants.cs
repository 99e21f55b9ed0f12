/*
 * Holds shared game-wide values: team sizes, localization key formats, connection settings for a
 * remote localization service, quest polling intervals, locale defaults, a CSV separator, XML node
 * paths and the path of a cached languages file. Most are compile-time constants. The rest are
 * static fields, and two of those are not read-only, so they can be reassigned at run time.
 */
using System;
using System.IO;
using UnityEngine;

namespace Branevia.Pepe.Business.Gameplay.Common
{
    public class PepeConstants
    {
        public const int AttackerCount = 4;
        public const int DefenderCount = 4;
        /// <summary>
        /// Format strings for string.Format; for example, with an item id of sword the name key
        /// becomes sword_name.
        /// </summary>
        public const string GameItemNameFormatKey = "{0}_name";
        public const string CharacterShortDescriptionKey = "{0}_short_description";
        public const string CharacterArchetypeTag = "tag_archetype";
        public const string CharacterArchetypeSkillIcon = "icon_skill_archetype";
        public const float DefaultAudioSchedulerCoroutineStartDelay = 5f;

        public const string LocalizeDirectProjectName = "Development";
        public const string LocalizeDirectHostName = "localization-server.example";
        public const int LocalizeDirectPortNumber = 50730;
        public const string LocalizeDirectUsername = "<username>";
        public const string LocalizeDirectPassword = "<password>";
        public const int LongGetQuestsTimeSeconds = 30;
        public const int ShortGetQuestsTimeSeconds = 10;
        public const int MinGetQuestsTimeSeconds = 0;

        public static readonly string DefaultLocale = "en";
        public static readonly string DefaultLocaleAndCountry = "en_US";
        public static readonly string CsvSeparator = "|";
        public static string LocalizeDirectComplete = "LocalizeDirectComplete";
        /// <summary>
        /// Path expressions handed to XML node selection when reading the localization service's
        /// result.
        /// </summary>
        public static readonly string LocalizeDirectSelectNodesSecId = "TASK/RESULTSET/DATASETS/DATASET/secId";
        public static readonly string LocalizeDirectSelectNodesString = "TASK/RESULTSET/DATASETS/Strings/String";
        public static readonly string LocalizeDirectSelectNodesDataset = "TASK/RESULTSET/DATASETS/DATASET";
        public static readonly string Language = "language";
        public static string SocialPlatformName = "google_play_games";

        /// <summary>
        /// Combined with Application.persistentDataPath on every read, so it follows the
        /// platform-specific writable folder.
        /// </summary>
        public static string LanguagesDataFile
        {
            get { return Path.Combine(Application.persistentDataPath, "LanguagesDataFile.csv"); }
        }
    }
}
