/*
 * Exposes one read-only flag telling whether the battle is over.
 */
namespace Branevia.Pepe.Business.Gameplay.NewPrank.Flow.Validator
{
  public interface IPrankFlowValidator
  {
    bool IsBattleOver { get; }
  }
}
