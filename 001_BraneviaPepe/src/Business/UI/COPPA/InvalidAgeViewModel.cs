/*
 * Base for the age screens: when shown, it puts the device's unique identifier from DeviceService
 * into DeviceIdBinding. Its help button asks HelpFacade for support, passing false.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Core.PepePlatform.Facade;
using Branevia.Pepe.Core.PepePlatform.Services.UserDevice;
using Branevia.Pepe.Core.PepePlatform.Services.UserDevice.Services;
using Frictionless;

namespace Branevia.Pepe.Business.UI.COPPA
{
    public class InvalidAgeViewModel : ViewModel
    {
        public PropertyBinding<string> DeviceIdBinding;
        
        public override void OnShow()
        {
            base.OnShow();

            DeviceService deviceService = ServiceFactory.Instance.Resolve<DeviceService>();
            DeviceData deviceData = deviceService.DeviceInfo;
            
            DeviceIdBinding.Value = deviceData.DeviceUniqueIdentifier;
        }

        public void OnShowHelpPressed()
        {
            ServiceFactory.Instance.Resolve<HelpFacade>().RequestSupport(false);
        }
    }
}
