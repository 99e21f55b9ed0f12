/*
 * Raw image binding state with explicit values, Loading sitting between Off and On.
 */
namespace Branevia.Pepe.Common.MVVM.Bindings
{
    public enum ERawImageBindingState
    {
        Off = 0,
        Loading = 1,
        On = 2
    }
}
