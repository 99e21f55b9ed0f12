/*
 * Enabling the view makes its OK button interactive; confirming disables the button before asking
 * PepeSceneManager to reset the game, so repeated presses cannot request another reset.
 */
using Frictionless;
using Branevia.Pepe.Business.Management;
using Branevia.Pepe.Common.MVVM;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Business.UI
{
    public class LoadingConnectionLostViewModel : ViewModel
    {
        public PropertyBinding<bool> OkButtonInteractive;

        private void OnEnable()
        {
            OkButtonInteractive.Value = true;
        }

        public void Confirm()
        {
            OkButtonInteractive.Value = false;
            ServiceFactory.Instance.Resolve<PepeSceneManager>().ResetGame();
        }
    }
}
