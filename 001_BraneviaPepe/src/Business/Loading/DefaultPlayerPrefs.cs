/*
 * Implements IPlayerPrefs by forwarding DeleteAll to Unity's PlayerPrefs, erasing every stored
 * preference.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class DefaultPlayerPrefs : IPlayerPrefs
    {
        #region Public methods

        public void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }
        #endregion
    }
}
