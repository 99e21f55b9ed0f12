/*
 * A click on the background cancels the store-link session if one is running. Otherwise it
 * disables the UI layer set in _layerToDisable, so a click during a session leaves the layer open.
 */
using Branevia.Pepe.Business.Gameplay.StoreLink;
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;
using Frictionless;
using UnityEngine;

namespace Branevia.Pepe.Business.UI.Buttons
{
    public class CloseOnClickBackgroundViewModel : ViewModel
    {
        [SerializeField] private int _layerToDisable = 1;
        public void OnClickBackground()
        {
            StoreLinkFacade  storeLinkFacade = ServiceFactory.Instance.Resolve<StoreLinkFacade>();
            if (storeLinkFacade.IsRunning())
            {
                storeLinkFacade.CancelSession();
            }
            else
            {
                UIManager.Instance.DisableLayer(_layerToDisable);
            }
        }
    }
}
