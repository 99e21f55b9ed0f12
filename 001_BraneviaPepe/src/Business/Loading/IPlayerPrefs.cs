/*
 * Wraps player preference storage; its one call is DeleteAll, named as in UnityEngine.PlayerPrefs.
 */
namespace Branevia.Pepe.Business.Loading
{
    public interface IPlayerPrefs
    {
        void DeleteAll();
    }
}
