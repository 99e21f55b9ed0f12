namespace Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag
{
    /// <summary>
    /// Tags swapped for others in one step: the lost tags and the received ones.
    /// </summary>
    public interface IConvertTagOutcome : ILoseTagOutcome, IReceiveTagOutcome
    {
    }
}
