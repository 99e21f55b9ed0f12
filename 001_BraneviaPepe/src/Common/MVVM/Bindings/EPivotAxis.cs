/*
 * Chooses a pivot axis, X or Y, or None for no axis.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings
{
    public enum EPivotAxis
    {
        None,
        X,
        Y
    }
}
