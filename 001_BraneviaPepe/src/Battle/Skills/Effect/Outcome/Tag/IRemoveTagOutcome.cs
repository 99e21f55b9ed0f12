namespace Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag
{
    /// <summary>
    /// A tag loss that an effect caused on purpose, unlike a tag that expires with its effect.
    /// </summary>
    public interface IRemoveTagOutcome : ILoseTagOutcome
    {
    }
}
