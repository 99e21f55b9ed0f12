/*
 * Chooses what a background click does: change state, disable a layer or call a method.
 */
namespace Branevia.Pepe.Common.Util.UI
{
    public enum BackgroundClickBehaviourType
    {
        ChangeState,
        DisableLayer,
        CallMethod
    }
}
