namespace Branevia.Pepe.Battle.Skills.Effect.Outcome.Tag
{
    /// <summary>
    /// A <see cref="BaseEffectOutcome"/> that represents the loss of one or more Tags.
    /// </summary>
	public interface ILoseTagOutcome
	{
        /// <summary>
        /// The tags that were lost.
        /// </summary>
        string[] LostTags { get; }
	}
}
