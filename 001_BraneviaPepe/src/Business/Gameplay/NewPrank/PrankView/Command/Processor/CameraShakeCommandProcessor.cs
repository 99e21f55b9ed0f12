/*
 * Turns a camerashake command into a stage camera shake. The constructor starts an asynchronous
 * load of a PrankCameraShakeSetup asset, and the load callback stores that setup. Each command
 * then looks up a preset by the name in its first argument and passes it to the camera manager. A
 * command that arrives while no setup is stored is dropped silently. Dispose clears the setup and
 * unloads the handle, and further Dispose calls do nothing because the handle is set to null.
 */
using System.Collections.Generic;
using Branevia.Pepe.Business.Gameplay.NewPrank.Exceptions.PrankView.Commands;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CommandHandler.CommandProcessors;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Manager;
using Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.CameraView;
using Branevia.Pepe.Common.AssetBundleSystem;

namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.Command.Processor
{
    public class CameraShakeCommandProcessor : BaseCommandProcessor
    {
        PrankCameraShakeSetup       _setupHolder;
        IAssetHandle                _setupAssetHandle;

        public CameraShakeCommandProcessor(
            IPrankViewManager prankViewManager)
            : base(prankViewManager)
        {
            // The handle is kept so that Dispose can unload the asset. The callback may fill
            // _setupHolder after the constructor has returned.
            _setupAssetHandle = AssetBundleLoadFacade.AssetLoader.LoadAssetAsync("Assets/data/prank/PrankCameraShakeSetup.asset",
                delegate (IAssetHandle handle) { _setupHolder = (PrankCameraShakeSetup)handle.Asset; },
                string.Empty);
        }

        protected override void ExecuteCommand(IList<string> args)
        {
            if (args.Count < 1)
            {
                throw new InvalidCommandArgumentsException("[CameraShakeCommandProcessor] camerashake", args);
            }

            // This is null until the load callback has run, and again after Dispose. In either
            // case the command returns without error.
            if (_setupHolder == null)
            {
                return;
            }

            var presetData = _setupHolder.GetPresetData(args[0]);
            _prankViewManager.CameraManager.ShakeStageCamera(presetData);
        }

        public override void Dispose()
        {
            if (_setupAssetHandle != null)
            {
                _setupHolder = null;          
                _setupAssetHandle.Unload();
                _setupAssetHandle = null;
            }
        }
    }
}
