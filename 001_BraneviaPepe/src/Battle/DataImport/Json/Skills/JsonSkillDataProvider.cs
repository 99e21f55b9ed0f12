/*
 * Loads skill definitions lazily from JSON files grouped by skill name and caches them by id,
 * ignoring case. GetSkill checks the cache under a lock. On a miss it derives the group file name,
 * reads and parses that file, adds every skill in it to the cache, and looks again, throwing
 * JsonSkillNotFoundException if the id is still absent. File reading and parsing run outside the
 * lock, so two threads missing the same skill may both parse the file; only the first entry stored
 * for each id is kept. The async methods start a new thread per call and invoke the callback on
 * that thread.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Branevia.Pepe.Battle.Common;
using Branevia.Pepe.Battle.DataImport.Json.Exceptions;
using Branevia.Pepe.Battle.Skills;

namespace Branevia.Pepe.Battle.DataImport.Json.Skills
{
    public class JsonSkillDataProvider : IPrankSkillDataProvider
    {
        //--------------------------------------------------------------------------------------------------------------
        // Members:
        //--------------------------------------------------------------------------------------------------------------
        private readonly Dictionary<string, ISkill> _loadedSkills;
        private readonly object _loadedSkillsLock;
        private readonly string _skillsFolder;
        private readonly IJsonParser _jsonParser;
        /// <summary>
        /// The digit characters searched by GetSkillGroupKey.
        /// </summary>
        private static readonly char[] _numberArray = new[] {'1', '2', '3', '4', '5', '6', '7', '8', '9', '0'};

        //--------------------------------------------------------------------------------------------------------------
        // Constructor:
        //--------------------------------------------------------------------------------------------------------------
        public JsonSkillDataProvider(string skillsFolder, IJsonParser jsonParser)
        {
            _loadedSkillsLock = new object();
            _skillsFolder = skillsFolder;
            _jsonParser = jsonParser;
            _loadedSkills = new Dictionary<string, ISkill>(StringComparer.OrdinalIgnoreCase);
        }

        //--------------------------------------------------------------------------------------------------------------
        // Utility Functions:
        //--------------------------------------------------------------------------------------------------------------
        public static string GetSkillGroupKey(string skillName)
        {
            // Cuts the name at the last '_' before its last digit. For example, "fireball_3" has
            // its last digit at index 9 and '_' at 8, so it gives "ac_fireball"; "heal" has no
            // digit and gives "ac_heal". A name with a digit but no '_' before it makes Substring
            // throw ArgumentOutOfRangeException.
            var index = skillName.LastIndexOfAny(_numberArray);

            var fixedMaxName = index < 0
                ? skillName
                : skillName.Substring(0, skillName.LastIndexOf('_', index));

            return $"ac_{fixedMaxName}";
        }
        
        //--------------------------------------------------------------------------------------------------------------
        // Implementation of IPrankSkillDataProvider
        //--------------------------------------------------------------------------------------------------------------
        public ISkill GetSkill(string skillId)
        {
            bool foundSkill;
            ISkill skill;

            lock (_loadedSkillsLock)
            {
                foundSkill = _loadedSkills.TryGetValue(skillId, out skill);
            }
            
            if (!foundSkill)
            {
                var skillGroupName = GetSkillGroupKey(skillId);
                // Plain concatenation, so _skillsFolder must end with a path separator, e.g.
                // "Skills/" + "ac_fireball" + ".json".
                var filePath = $"{_skillsFolder}{skillGroupName}.json";
                var json = File.ReadAllText(filePath);

                // The whole group file is parsed and every skill in it is cached, so later lookups
                // of other ids from the same file hit the cache.
                ParseSkillFile(json);

                lock (_loadedSkillsLock)
                {
                    // Second lookup under the lock; an id missing from its group file is reported
                    // as not found rather than returned as null.
                    if (!_loadedSkills.TryGetValue(skillId, out skill))
                    {
                        throw new JsonSkillNotFoundException(skillId);
                    }
                }
            }

            return skill;
        }

        public void GetSkillAsync(string skillId, Action<ISkill> callback)
        {
            // One thread per call. The callback runs on that worker thread, and exceptions from
            // GetSkill are not caught here.
            var thread = new Thread(LoadSkillAsync);
            thread.Start(new LoadSkillAsyncData(skillId, callback));
        }

        /// <summary>
        /// Appends to skills in the order of skillIds without clearing the list first; an exception
        /// stops the loop partway, leaving earlier skills added.
        /// </summary>
        public void GetSkills(List<string> skillIds, List<ISkill> skills)
        {
            for (int i = 0; i < skillIds.Count; ++i)
            {
                skills.Add(GetSkill(skillIds[i]));
            }
        }

        public void GetSkillsAsync(List<string> skillIds, List<ISkill> skills, Action callback)
        {
            var thread = new Thread(LoadSkillsAsync);
            // The skills list is shared with the worker thread and filled from it, so the caller
            // should read it only after the callback fires.
            thread.Start(new LoadSkillsAsyncData(skillIds, skills, callback));
        }
        
        //--------------------------------------------------------------------------------------------------------------
        // Utility Class for Threading:
        //--------------------------------------------------------------------------------------------------------------
        private class LoadSkillAsyncData
        {
            public readonly Action<ISkill> Callback;
            public readonly string SkillId;

            public LoadSkillAsyncData(string skillId, Action<ISkill> callback)
            {
                SkillId = skillId;
                Callback = callback;
            }
        }

        private class LoadSkillsAsyncData
        {
            public readonly Action Callback;
            public readonly List<string> SkillIds;
            public readonly List<ISkill> Skills;

            public LoadSkillsAsyncData(List<string> skillIds, List<ISkill> skills, Action callback)
            {
                // The id list is copied, so changes the caller makes to it after the call do not
                // affect the load.
                SkillIds = new List<string>(skillIds);
                Skills = skills;
                Callback = callback;
            }
        }

        private void LoadSkillAsync(object dataObj)
        {
            var data = (LoadSkillAsyncData) dataObj;
            var skill = GetSkill(data.SkillId);
            data.Callback.Invoke(skill);
        }

        private void LoadSkillsAsync(object dataObj)
        {
            var data = (LoadSkillsAsyncData) dataObj;
            GetSkills(data.SkillIds, data.Skills);
            data.Callback.Invoke();
        }
        
        private void ParseSkillFile(string json)
        {
            // The pooled list goes back to the pool when the using block ends, after its entries
            // have been copied into the dictionary.
            using (var loadedSkillList = PooledList<ISkill>.Get())
            {
                JsonSkillFileParser.ParseFile(json, _jsonParser, loadedSkillList);
                lock (_loadedSkillsLock)
                {
                    for (var i = 0; i < loadedSkillList.Count; i++)
                    {
                        // The first skill stored under an id wins; later duplicates are skipped
                        // without notice.
                        if (!_loadedSkills.ContainsKey(loadedSkillList[i].Id))
                        {
                            _loadedSkills.Add(loadedSkillList[i].Id, loadedSkillList[i]);
                            // Skills marked unavailable are still cached, and their exception
                            // message is written to standard error.
                            if (!loadedSkillList[i].Available)
                            {
                                Console.Error.Write($"[JsonSkillDataProvider::ParseSkillFile] Loading invalid skill '{loadedSkillList[i].Id}'\n" +
                                                    $"Exception message:\n{loadedSkillList[i].ExceptionMessage}");
                            }
                        }
                    }
                }
            }
        }
    }
}
