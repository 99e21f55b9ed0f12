namespace Branevia.Pepe.Battle.Skills.Parameter
{
    /// <summary>
    /// A parameter that evaluates to true or false for a perpetrator and a target.
    /// </summary>
    public interface ILogicalParameter : IParameter<bool>
    {
    }
}
