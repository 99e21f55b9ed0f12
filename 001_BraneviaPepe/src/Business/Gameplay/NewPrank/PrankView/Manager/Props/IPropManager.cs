/*
 * Stores prop prefabs by id, reports whether a helper id refers to a prop, requests an amount of a
 * prop, and resets.
 */
using UProp = UnityEngine.Transform;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Props
{
    public interface IPropManager
    {
        void AddPropPrefab(string propId, UProp propPrefab);
        bool IsProp(string helperId);
        void RequestProps(string propId, int amount);
        void ResetProps();
    }
}
