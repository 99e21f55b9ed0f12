/*
 * When a region scene starts, it unloads itself if the game is in the Pranking state. Otherwise it
 * activates its direct children and raises RegionLoadedMessage with the RegionManager found under
 * it, which CityManager uses to register and assemble the region.
 */
using Branevia.Messaging;
using Branevia.Pepe.Business.Management;
using Frictionless;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.Business.Gameplay.CityBuilding
{
    public class CityRegion : MonoBehaviour
    {
        public void Start( )
        {
            if (ServiceFactory.Instance.Resolve<PepeStateManager>().CurrentState == GameState.Pranking )
            {
                SceneManager.UnloadSceneAsync(gameObject.scene);
            }
            else
            {
                // Only direct children are activated; deeper objects keep their own active flags.
                for ( int i = 0; i < gameObject.transform.childCount; ++i )
                {
                    gameObject.transform.GetChild( i ).gameObject.SetActive( true );
                }
                MessageRouter.RaiseMessage<RegionLoadedMessage>( new RegionLoadedMessage
                                                                         {
                                                                             RegionManager   = GetComponentInChildren<RegionManager>( )
                                                                         } );
            }
        }
    }
}
