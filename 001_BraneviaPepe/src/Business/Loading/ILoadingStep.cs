/*
 * A loading step is one IEnumerator, a shape that can run as a Unity coroutine.
 */
using System.Collections;

namespace Branevia.Pepe.Business.Loading
{
    public interface ILoadingStep
    {
        IEnumerator Start();
    }
}
