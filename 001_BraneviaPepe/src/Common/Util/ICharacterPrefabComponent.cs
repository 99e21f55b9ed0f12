/*
 * CopyTo takes a UnityEngine.Object by ref, so an implementation may replace the caller's
 * reference.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    public interface ICharacterPrefabComponent
    {
        void CopyTo(ref Object copyTarget);

    }
}
