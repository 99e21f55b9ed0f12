/*
 * Assembles a complete prank view in one of two setups: the DebugLog views with no scene object,
 * or views bound to a MaestroSceneObject. Both public entry points build their animation, scene
 * and UI views first and pass them to CreateViewManager, which wires the individual managers into
 * one PrankViewManager. In the Pepe setup that view manager is then handed to the event, command
 * and input handlers. So the order is fixed: views first, then the manager, then everything that
 * consumes the manager.
 */
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Command.Handler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Animation;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.CameraView;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Character;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Feedback;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Props;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Reaction;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Skill;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager.Vfx;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Audio;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.FlowEventHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.InputHandler;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Scene;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects;
using Branevia.Pepe.Business.Gameplay.NewPrank.SceneComponents.SceneObjects.Components;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView
{
    public static class PrankViewFactory
    {
        /// <summary>
        /// Managers that depend only on views are built first. ReactionManager and FeedbackManager
        /// come last because they take those manager instances as constructor arguments, so every
        /// consumer shares one AnimationManager, SkillManager, CharacterManager and VfxManager
        /// rather than separate copies.
        /// </summary>
        private static IPrankViewManager CreateViewManager(IAnimationView animationView, ISceneView sceneView, IUIView uiView, MaestroSceneObject maestroSceneObject)
        {
            ICharacterManager characterManager = new CharacterManager(sceneView);
            ISceneManager sceneManager = new SceneManager(sceneView);
            ICameraManager cameraManager = new CameraManager(sceneView);
            IAnimationManager animationManager = new AnimationManager(animationView, sceneView);
            ISkillManager skillManager = new SkillManager(animationView);
            IVfxManager vfxManager = new VfxManager(sceneView);
            IPropManager propManager = new PropManager(sceneView);
            IUIManager uiManager = new UIManager(uiView, sceneView);
            IReactionManager reactionManager = new ReactionManager(animationManager, skillManager, characterManager);
            IFeedbackManager feedbackManager = new FeedbackManager(uiView, sceneView, animationManager, vfxManager);
            // sceneView and maestroSceneObject are also passed in directly, next to the managers
            // that wrap them. maestroSceneObject is null when called from CreateDebugLogPrankView.
            return new PrankViewManager(characterManager, sceneManager, cameraManager, sceneView, animationManager, skillManager, vfxManager, propManager, uiManager, feedbackManager, reactionManager, maestroSceneObject);
        }

        public static IPrankView CreateDebugLogPrankView()
        {
            DebugLogAnimationView animationView = new DebugLogAnimationView();
            DebugLogSceneView sceneView = new DebugLogSceneView();
            DebugLogAnimationCommandHandler commandHandler = new DebugLogAnimationCommandHandler();
            DebugLogEventHandler eventHandler = new DebugLogEventHandler();
            IInputHandler inputHandler = new DebugInputHandler();
            PepeUIView uiView = new PepeUIView();
            // The debug setup has no scene object, so null goes to the view manager. Unlike the
            // Pepe path, none of the handlers here receive the view manager.
            IPrankViewManager viewManager = CreateViewManager(animationView, sceneView, uiView, null);
            return new PepePrankView(animationView, sceneView, commandHandler, eventHandler, viewManager, inputHandler);
        }

        /// <summary>
        /// maestroSceneObject is dereferenced on the first line, so a null argument throws before
        /// anything is built.
        /// </summary>
        public static IPrankView CreatePepePrankView(MaestroSceneObject maestroSceneObject)
        {
            // The animation view drives whichever IAnimationComponent the scene object reports for
            // that type.
            IAnimationComponent animationComponent = maestroSceneObject.GetSceneComponentOfType<IAnimationComponent>();
            PepeAnimationView animationView = new PepeAnimationView(animationComponent);
            PepeSceneView sceneView = new PepeSceneView(maestroSceneObject);
            // The audio view reaches only the command handler; the view manager never sees it.
            PepeAudioView audioView = new PepeAudioView();
            PepeUIView uiView = new PepeUIView();
            IPrankViewManager viewManager = CreateViewManager(animationView, sceneView, uiView, maestroSceneObject);
            // These three handlers are created after CreateViewManager returns because each takes
            // the finished view manager as a constructor argument.
            PepeFlowEventHandler eventHandler = new PepeFlowEventHandler(viewManager);
            PepeAnimationCommandHandler commandHandler = new PepeAnimationCommandHandler(sceneView, audioView, viewManager);
            IInputHandler inputHandler = new PepeInputHandler(viewManager);
            return new PepePrankView(animationView, sceneView, commandHandler, eventHandler, viewManager, inputHandler);
        }
    }
}
