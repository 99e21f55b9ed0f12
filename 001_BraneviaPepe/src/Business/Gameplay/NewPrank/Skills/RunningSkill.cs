/*
 * Holds a skill together with the character using it and its target; its properties can only be
 * set through the constructor.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.Model;
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Skills
{
	public struct RunningSkill
	{
		public RunningSkill (ISkill skill, PrankCharacter owner, PrankCharacter target)
		{
			this = default(RunningSkill);
			this.Owner = owner;
			this.Skill = skill;
			this.Target = target;
		}

		public PrankCharacter Owner {  
			get; 
			private set; 
		}

		public ISkill Skill {  
			get; 
			private set; 
		}

		public PrankCharacter Target {  get; 
			private set; 
		}
	}
}
