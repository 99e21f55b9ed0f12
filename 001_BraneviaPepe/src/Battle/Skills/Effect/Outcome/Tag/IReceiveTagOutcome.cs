namespace Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag
{
    /// <summary>
    /// A <see cref="BaseEffectOutcome"/> that represents the addition of one or more Tags to a character.
    /// </summary>
	public interface IReceiveTagOutcome
	{
        /// <summary>
        /// The tags that were received.
        /// </summary>
        string[] ReceivedTags { get; }
	}
}
