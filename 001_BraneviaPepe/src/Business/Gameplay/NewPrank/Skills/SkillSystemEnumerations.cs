/*
 * Maps target types to cardinalities: the All, Any and Each groups each map to the cardinality of
 * the same name, and any other target type maps to One.
 */
using Frictionless;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
    public static class SkillSystemEnumerations
	{
		public static ETargetCardinality GetTargetTypeCardinality(this ETargetType targetType)
		{
			switch(targetType)
			{
				case ETargetType.AllAllies:
				case ETargetType.AllEnemies:
				case ETargetType.AllCharacters:
					return ETargetCardinality.All;
				
				case ETargetType.AnyAlly:
				case ETargetType.AnyEnemy:
				case ETargetType.AnyCharacter:
					return ETargetCardinality.Any;
				
				case ETargetType.EachAlly:
				case ETargetType.EachEnemy:
				case ETargetType.EachCharacter:
					return ETargetCardinality.Each;
					
                default:
                    return ETargetCardinality.One;
			}
		}
	}
}
