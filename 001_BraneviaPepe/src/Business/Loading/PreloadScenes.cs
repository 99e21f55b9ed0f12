/*
 * Loading step that picks the first game state, preloads its scenes, requests the state change and
 * starts preloading home screen assets, then finishes after one frame.
 */
using Branevia.Pepe.Business.Gameplay.TutorialV2;
using Branevia.Pepe.Business.Manager;
using Branevia.Pepe.Business.Management;
using System.Collections;

namespace Branevia.Pepe.Business.Loading
{
    public class PreloadScenes : BaseLoadingStep
    {
        private readonly IPepeSceneManager _pepeSceneManager;
        private readonly ITutorialFacade _tutorialFacade;
        private readonly IPepeStateManager _pepeStateManager;
        private readonly IHomeScreenAssetPreloader _homeScreenAssetPreloader;

        public PreloadScenes(IMessageRouter messageRouter
                            , IPepeSceneManager pepeSceneManager
                            , ITutorialFacade tutorialFacade
                            , IHomeScreenAssetPreloader homeScreeAssetPreloader
                            , IPepeStateManager pepeStateManager ) : base(messageRouter)
        {
            _pepeSceneManager = pepeSceneManager;
            _tutorialFacade = tutorialFacade;
            _pepeStateManager = pepeStateManager;
            _homeScreenAssetPreloader = homeScreeAssetPreloader;
        }

        protected override IEnumerator StartStep()
        {
            // preload scenes
            var targetState = GameState.CityBuilder;
            
            // The intro is chosen only when the tutorial is not disabled and it still has intro
            // steps; otherwise the city builder is the target.
            if( _tutorialFacade.DisableTutorial == false && _tutorialFacade.HasIntroStepsAvailable())
            {
                targetState = GameState.Intro;
            }

            // Scene preloading is started before the state change is requested for the same target
            // state.
            _pepeSceneManager.PreloadStateScenes( targetState );
            _pepeStateManager.RequestStateChange( targetState, null );

            _homeScreenAssetPreloader.Preload();

            // A single yield; none of the calls above is awaited here.
            yield return null;
        }
    }
}
