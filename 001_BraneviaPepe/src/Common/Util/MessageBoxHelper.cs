/*
 * Serializable pair of localization keys set in the inspector. ShowMessageBox passes the title
 * key, the message key and the optional OK and close callbacks to UIManagerUtils.MessageBox.
 */
using System;
using Branevia.Pepe.Common.Util.UI;
using UnityEngine;

namespace Branevia.Pepe.Common.Util
{
    [Serializable]
    public struct MessageBoxHelper
    {
        #region Private data

        [SerializeField]
        private string _msgLocKey;

        [SerializeField]
        private string _dialogueTitleLocKey;

        #endregion

        #region Public methods

        public void ShowMessageBox(Action onOkClick = null, Action onCloseClick = null)
        {
            UIManagerUtils.MessageBox(_dialogueTitleLocKey, _msgLocKey, onOkClick, onCloseClick);
        }

        #endregion
    }
}
