/*
 * Messages for battle UI clicks: auto battle toggled with its new state, and a character or a
 * skill selected by id.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler
{
    public struct OnAutoBattleButtonClick
    {
        public bool AutoBattleOn;
    }

    public struct OnSelectedCharacter
    {
        public string CharacterId;
    }

    public struct OnSelectedSkill
    {
        public string SkillId;
    }
}
