/*
 * Loads the "scene_initialization" scene when this component starts, passing control to that
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.Core
{
    public class BootstrapInitializer : MonoBehaviour
    {
        //----------------------------------------------------------------------
        public void Start()
        {
            SceneManager.LoadScene("scene_initialization");
        }
    }
}
