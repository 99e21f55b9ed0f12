using System;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.AnimationTool.SkillSetup
{
    /// <summary>
    /// The animation state a character plays for one reaction to a skill.
    /// </summary>
    [Serializable]
    public class ReactionStatePair
    {
        public ESkillReaction Reaction;
        public string State;
    }
}
