/*
 * Maps icon names to IconSetupData, with a default for unknown names. GetSkillIconSetup loads each
 * setup type's asset from Resources on first request, fills its name dictionary from the
 * serialized _icons list and caches it statically. GetIconSetup then looks names up in that
 * dictionary.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Serialization;


namespace Branevia.Pepe.Business.Gameplay.NewPrank.Setup
{
	public class SkillIconSetup : ScriptableObject
	{
		[SerializeField]
		[UsedImplicitly]
		[FormerlySerializedAs("DefaultSetup")]
		private IconSetupData _defaultSetup;
        
		[SerializeField]
		[UsedImplicitly]
		[FormerlySerializedAs("Icons")]
		private List<IconSetupData>	_icons = new List<IconSetupData>();

		/// <summary>
		/// Not serialized and filled only by GetSkillIconSetup, so lookups on an instance obtained
		/// any other way always return the default.
		/// </summary>
		private readonly Dictionary<string, IconSetupData>	_iconDictionary	= new Dictionary<string, IconSetupData>();

		#region GETTERS

        private static readonly Dictionary<ESkillIconSetupType, SkillIconSetup> _skillItemSetupDictionary =
            new Dictionary<ESkillIconSetupType, SkillIconSetup>();

        /// <summary>
        /// Only HudButtons has a path; any other type logs an error and returns null without
        /// caching.
        /// </summary>
        private static readonly Dictionary<ESkillIconSetupType, string> _skillItemSetupPaths =
            new Dictionary<ESkillIconSetupType, string>
            {
                {
                    ESkillIconSetupType.HudButtons, "prank/skills/SkillIconSetup"
                }
            };

        public static SkillIconSetup GetSkillIconSetup(ESkillIconSetupType type)
        {
            SkillIconSetup skillIconSetup;
            if (!_skillItemSetupDictionary.TryGetValue(type, out skillIconSetup))
            {
                string resourcePath;
                if (!_skillItemSetupPaths.TryGetValue(type, out resourcePath))
                {
                    Debug.LogErrorFormat(
                        "[SkillIconSetup] No resource path set for ESkillIconSetupType.{0}!", type);
                    return null;
                }

                skillIconSetup = Resources.Load<SkillIconSetup>(resourcePath);

                for (int i = 0; i < skillIconSetup._icons.Count; i++)
                {
                    // Dictionary.Add throws if two icons share a Name.
                    skillIconSetup._iconDictionary.Add(skillIconSetup._icons[i].Name,
                        skillIconSetup._icons[i]);
                }

                _skillItemSetupDictionary.Add(type, skillIconSetup);
            }

            return skillIconSetup;
        }

		public IconSetupData DefaultSetup
		{
			get { return _defaultSetup; }
		}
		
		#endregion
		#region API

		/// <summary>
		/// Null, empty or unknown names fall back to the default setup.
		/// </summary>
		public IconSetupData GetIconSetup(string iconName)
		{
			IconSetupData	ret;
			
			if( !string.IsNullOrEmpty(iconName) && _iconDictionary.TryGetValue(iconName, out ret) )
			{
				return( ret );
			}
			
			return( _defaultSetup );
		}

		#endregion
	}
}
