/*
 * Holds the player's age, birthday and gender taken from segment JSON, plus a latitude and
 * longitude kept in PlayerPrefs, and returns them together as one dictionary. UpdateAGL parses the
 * JSON into the three in-memory fields; until it runs they stay at 0 and empty strings. The
 * location survives restarts, while the other fields do not. GetAGL builds a fresh dictionary on
 * each call and splits the birthday into year, month and day integers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Cymetec_SimpleJSON;

namespace Cymetec
{
    public class PlayerInfoManager
    {
        private const string PLAYERINFO_LATITUDE_KEY = "SP.PlayerInfo.Latitude";
        private const string PLAYERINFO_LONGITUDE_KEY = "SP.PlayerInfo.Longitude";


        private int age = 0;
        private string birthday = string.Empty;
        private string gender = string.Empty;

        public PlayerInfoManager()
        {

        }

        public float Latitude
        {
            get
            {
                // Reads PlayerPrefs on every access, so a value written by SetLocation shows up at
                // once; with nothing stored the result is 0.
                return PlayerPrefs.GetFloat(PLAYERINFO_LATITUDE_KEY, 0f);
            }
        }

        public float Longitude
        {
            get
            {
                return PlayerPrefs.GetFloat(PLAYERINFO_LONGITUDE_KEY, 0f);
            }
        }

        public void UpdateAGL(string segmentJson)
        {
            ParseUserSegmentJson(segmentJson);
        }

        public Dictionary<string, object> GetAGL()
        {
            // Builds a new dictionary on each call, so callers may change it without affecting
            // this object's state.
            return new Dictionary<string, object>
                    {                       
                        {"age", age},
                        {"birthday", birthday},
                        {"gender", gender},
                        {"latitude", Latitude},
                        {"longitude", Longitude},
                        {"birthdayYear", GetBirthdayYear()},
                        {"birthdayMonth", GetBirthdayMonth()},
                        {"birthdayDay", GetBirthdayDay()}
                    };
        }

        public void SetLocation(float latitude, float longitude)
        {
            PlayerPrefs.SetFloat(PLAYERINFO_LATITUDE_KEY, latitude);
            PlayerPrefs.SetFloat(PLAYERINFO_LONGITUDE_KEY, longitude);
        }

        public int GetBirthdayDay()
        {
            return GetBirthDayPart(2);
        }

        public int GetBirthdayMonth()
        {
            return GetBirthDayPart(1);
        }        

        public int GetBirthdayYear()
        {
            return GetBirthDayPart(0);
        }

        /// <summary>
        /// Index 0, 1 and 2 select the year, month and day groups; a birthday the pattern does not
        /// match, or a part that is not an integer, yields 0.
        /// </summary>
        private int GetBirthDayPart(int index)
        {
            // Example date: 1980-01-03
            if (string.IsNullOrEmpty(birthday))
                return 0;
            
            // \w* also accepts letters and empty parts, so "abc-01-03" matches, but its year fails
            // to parse and becomes 0.
            string pattern = @"(\w*)-(\w*)-(\w*)";

            MatchCollection mc = Regex.Matches(birthday, pattern);

            foreach (Match match in mc)
            {
                int day;

                // Example: "1980-01-03" with index 1 reads group 2, "01", and returns 1. Only the
                // first match is used, because the loop returns on its first pass.
                if (int.TryParse(match.Groups[index + 1].Value, out day))
                    return day;
                else
                    return 0;
            }

            return 0;
        }        

        /// <summary>
        /// Reads segments.cymetec from each top-level child, and later children overwrite earlier
        /// ones. Missing fields keep their previous values and a negative age is ignored. A parse
        /// failure leaves all fields unchanged.
        /// </summary>
        private void ParseUserSegmentJson(string json)
        {
            try
            {
                var rootNode = JSON.Parse(json);

                foreach (var rootChild in rootNode.Childs)
                {
                    JSONNode segments = rootChild["segments"];

                    // Each level is checked before it is indexed further, so a child without
                    // segments, or without a cymetec block, is passed over.
                    if (segments != null)
                    {
                        JSONNode cymetec = segments["cymetec"];

                        if (cymetec != null)
                        {                            
                            if (cymetec["age"] != null && cymetec["age"].AsInt >= 0)
                                age = cymetec["age"].AsInt;

                            if (cymetec["birthday"] != null)
                                birthday = cymetec["birthday"].Value;

                            if (cymetec["gender"] != null)
                                gender = cymetec["gender"].Value;                           
                        }
                    }
                }
            }
            catch
            {

            }            
        }
    }
}
