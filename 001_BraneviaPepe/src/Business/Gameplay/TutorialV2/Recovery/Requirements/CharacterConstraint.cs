/*
 * Checks whether a named character is unlocked and has an exact level, evolution level or quality.
 * For evolution and quality it can also require that the character is still able to upgrade.
 * SetData copies these settings from a serialized string. IsSatisfied runs the base check first,
 * then looks the character up through the character facade, then passes it to MeetRequirement.
 */
using System;
using Frictionless;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade;
using Branevia.Pepe.Business.Gameplay.IntegrationFacade.Data;

namespace Branevia.Pepe.Business.Gameplay.TutorialV2.Recovery.Requirements
{
	[Serializable]
	public class CharacterConstraint : BaseRequirementConstraint
	{
		public string CharacterName;
		/// <summary>
		/// Level is the default attribute. The default branch of MeetRequirement covers Level and
		/// any value outside the enum.
		/// </summary>
		public ECharacterAttribute   Attribute = ECharacterAttribute.Level;
		public int                   Value;
		/// <summary>
		/// Only the Quality and Evo checks read this flag. For example, Evo with Value 2 passes
		/// only when EvolutionLevel is 2 and, when the flag is set, CanEvolve is also true.
		/// </summary>
		public bool                  UpgradeValidation;

		private bool MeetRequirement(CharacterDataInfo character)
		{
			switch (Attribute)
			{
				case ECharacterAttribute.Quality:
					return character.PlayerItem.Quality == Value && (!UpgradeValidation || character.CanUpgradeQuality);
				case ECharacterAttribute.Evo:
					return character.PlayerItem.EvolutionLevel == Value && (!UpgradeValidation || character.CanEvolve);
				default:
					return character.PlayerItem.Level == Value;
			}
		}

		public override void SetData(string data)
		{
			CharacterConstraint requirement = Deserialize<CharacterConstraint>(data);

			// When deserialization yields null, every field keeps its current value.
			if (requirement == null)
			{
				return;
			}

			CharacterName     = requirement.CharacterName;
			Value             = requirement.Value;
			Attribute         = requirement.Attribute;
			UpgradeValidation = requirement.UpgradeValidation;
		}
		
		public override bool IsSatisfied()
		{
			if (!base.IsSatisfied())
			{
				return false;
			}
			
			var characterFacade = ServiceFactory.Instance.Resolve<CharacterFacade>();
			
			CharacterDataInfo characterInfo = characterFacade.GetCharacterByName(CharacterName);
			// A missing or locked character fails whatever its attributes are.
			if (characterInfo == null || !characterInfo.Unlocked)
			{
				return false;
			}

			return MeetRequirement(characterInfo);
		}

		public enum ECharacterAttribute
		{
			Level,
			Evo,
			Quality
		}
	}
}
