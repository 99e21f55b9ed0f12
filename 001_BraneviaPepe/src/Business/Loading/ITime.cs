/*
 * Wraps two time values under the names UnityEngine.Time uses: a settable timeScale and the
 * read-only realtimeSinceStartup.
 */
namespace Branevia.Pepe.Business.Loading
{
    public interface ITime
    {
        float timeScale { get; set; }
        float realtimeSinceStartup { get; }
    }
}
