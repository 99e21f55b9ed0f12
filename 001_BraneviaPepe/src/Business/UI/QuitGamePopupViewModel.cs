/*
 * Popup view model whose quit action ends the application through Application.Quit.
 */
using Branevia.Pepe.Common.MVVM;
using Branevia.UI.Base;
using JetBrains.Annotations;
using UnityEngine;

namespace Branevia.Pepe.Business.UI
{
    public class QuitGamePopupViewModel : ViewModel
    {
        public void OnQuitGamePressed()
        {
            Application.Quit();
        }
    }
}
