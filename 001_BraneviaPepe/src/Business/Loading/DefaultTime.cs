/*
 * Implements ITime over Unity's Time: timeScale reads and writes the global scale applied to
 * scaled game time, while realtimeSinceStartup is read-only and ignores that scale.
 */
using UnityEngine;

namespace Branevia.Pepe.Business.Loading
{
    public class DefaultTime : ITime
    {
        #region Public methods

        public float timeScale
        { 
            get
            {
                return Time.timeScale;
            }
            set
            {
                Time.timeScale = value;
            }
        }

        public float realtimeSinceStartup
        {
            get
            {
                return Time.realtimeSinceStartup;
            }
        }
        #endregion
    }
}
