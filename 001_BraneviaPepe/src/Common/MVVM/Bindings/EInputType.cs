/*
 * Selects a single X, Y or Z component, or the whole vector, as input.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings
{
    public enum EInputType
    {
        XValue,
        YValue,
        ZValue,
        Vector
    }
}
