/*
 * Dialog button layouts: confirm with cancel, or confirm alone.
 */
namespace Branevia.Pepe.Business.UI.Common.Dialog
{
    public enum EActionDialogueType
    {
        ConfirmOrCancel,
        Confirm
    }
}
