/*
 * Actions taken after closing: values 0 to 2, then 100 and 101 set explicitly, so the numbers are
 * not contiguous.
 */
using System;

namespace Branevia.Pepe.Business.UI.Notifications
{
    [Serializable]
    public enum ECloseOperation
    {
        Nothing,
        ReturnToCityBuilder,
        ResetGame,
        ReturnToMatchmaking = 100,
        ReturnToCrateAwardPopup = 101,
    }
}
