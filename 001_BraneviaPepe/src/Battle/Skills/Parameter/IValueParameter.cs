namespace Branevia.Pepe.Battle.Skills.Parameter
{
    /// <summary>
    /// A parameter that evaluates to a number for a perpetrator and a target.
    /// </summary>
    public interface IValueParameter : IParameter<float>
    {
    }
}
