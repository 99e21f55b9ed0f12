/*
 * Declares a callback that reports a character walk speed together with a context object.
 */
namespace Branevia.Pepe.Business.Gameplay.IntegrationFacade
{
    public delegate void CharacterWalkSpeedDelegate(object context, float walkSpeed);
}
