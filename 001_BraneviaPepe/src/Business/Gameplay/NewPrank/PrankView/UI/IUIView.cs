namespace Branevia.Pepe.Business.Gameplay.NewPrank.PrankView.UI
{
    /// <summary>
    /// Everything the battle view asks of its user interface, as one interface over the
    /// controllers that PepeUIView implements.
    /// </summary>
    public interface IUIView :
        IPopupController,
        IInputController,
        ISelectionController,
        IAvatarController,
        ICharacterStatusBarController,
        ICharacterTextFeedbackController
    {
    }

    /// <summary>
    /// Marks a message meant for the battle's user interface.
    /// </summary>
    public interface INewPrankUIMessage
    {
    }

    public struct ShowAttackerSelection
    {
    }

    public struct HideAttackerSelection
    {
    }

    public struct ShowAvatarMessage
    {
    }

    public struct HideAvatarMessage
    {
    }

    public struct HideAllTextFeedbackMessage
    {
    }

    public struct ResetTextFeedbackSystemMessage
    {
    }
}
