/*
 * States of a character pieces reward sequence, and the enter, update and leave phases of a state.
 */
namespace Branevia.Pepe.Business.UI.Gacha.Rewards.CharacterPieces
{
    public enum EState
    {
        Idle,
        UpdateProgressBar,
        TriggerAnims,
        Dead
    }

    public enum EStatus
    {
        Enter,
        Update,
        Leave
    }
}
