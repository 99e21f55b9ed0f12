/*
 * Sets up the application when the first scene starts. It fixes the culture and configures the
 * platform facade with the API endpoint, a Unity web request executor and sequential request
 * execution. It then resets the localization references and the service factory, and registers or
 * resolves the core services in order. Order matters: the state manager is resolved before
 * MobileFacade, which takes it, and the audio scheduler is registered before any lookup of the
 * audio facade. The last step asks the state manager to enter GameLoading.
 */
using System.Globalization;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Business.Manager.Data;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Common.MVVM.Bindings;
using Branevia.Pepe.Common.Util;
using Branevia.Pepe.Core.Audio;
using Branevia.Pepe.Core.Mobile;
using Branevia.Pepe.Core.PepePlatform;
using Branevia.Pepe.Core.PepePlatform.Executor;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.UserDevice.Services;
using Branevia.Pepe.Core.Storage;
using Frictionless;
using JetBrains.Annotations;
using Pepe.Client.Services;
using Pepe.Client.Services.Common;
using Pepe.Client.Services.Common.Executor.Factory;
using Pepe.Client.Services.Common.Setup.Model;
using Cymetec;
using UnityEngine;

namespace Branevia.Pepe.Core
{
    public class PepeApplicationInitializer : MonoBehaviour
    {
        //----------------------------------------------------------------------
        [UsedImplicitly]
        private void Start()
        {
            // Invariant culture keeps number and date formatting the same regardless of device
            // locale for threads that have no culture of their own.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            
            var setup = new PlatformSetup(PepeServiceConfiguration.Instance.APIEndpoint,
                new UnityRequestExecutorFactory(
                    UnityRequestExecutorFactory.ExecutorType.UnityWebRequestExecutor));

            PepePlatformFacade.Instance().Setup(setup);
            // Platform requests run one after another, not in parallel.
            PepePlatformFacade.Instance().RequestQueueMode = ERequestQueueMode.SequentialExecution;

            if (Application.isEditor)
            {
                // Lets play continue in the editor when its window loses focus.
                Application.runInBackground = true;
            }
            LocalizationComponent.ResetLocalizationServiceReference();
            BaseTextBinding.ResetLocalizationServiceReference();
            // This comes before every Resolve and RegisterSingleton call below.
            ServiceFactory.Instance.Reset();
            UnitySystemConsoleRedirector.Redirect(EConsoleRedirect.Error);
            // The frame rate is capped at 30 frames per second.
            Application.targetFrameRate = 30;
            CymetecPlatform.Instance.GetInstanceID();

            var stage = ServiceFactory.Instance.Resolve<PepeStateManager>();
            ServiceFactory.Instance.Resolve<PepeSceneManager>();

            IClientDataStorage clientDataStorage = new ClientDataStorage();
            ServiceFactory.Instance.RegisterSingleton(clientDataStorage);
            ServiceFactory.Instance.Resolve<DeviceService>();
            ServiceFactory.Instance.Resolve<PepePlatform.Services.Analytics.AnalyticsService>();

            var mobileFacade = new MobileFacade(stage);
            ServiceFactory.Instance.RegisterSingleton(mobileFacade);
            // Sound is all or nothing: full listener volume when enabled, silence when not.
            AudioListener.volume = mobileFacade.EnableSound ? 1 : 0;

            IAudioPlayerFacade doctorAudioPlayerFacade = new DoctorAudioPlayerFacade();
            IAudioScheduler audioScheduler = new AudioScheduler(doctorAudioPlayerFacade, 5);
            ServiceFactory.Instance.RegisterSingleton(audioScheduler);
            // The same scheduler is registered under its own type and as IAudioPlayerFacade. Code
            // resolving the player facade, such as VoiceOverDispatcher, therefore goes through the
            // scheduler that wraps DoctorAudioPlayerFacade.
            ServiceFactory.Instance.RegisterSingleton<IAudioPlayerFacade>(audioScheduler);

            AnalyticsManager.Instance.TrackSysAppOpen();
            ServiceFactory.Instance.Resolve<ClientServices>().PreInit();
            // Entering GameLoading is the last step, after all services above are in place.
            ServiceFactory.Instance.Resolve<PepeStateManager>().RequestStateChange(GameState.GameLoading);
        }
        //----------------------------------------------------------------------
    }
}
