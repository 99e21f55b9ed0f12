using GooglePlayGames.BasicApi.Multiplayer;

namespace GooglePlayGames.BasicApi
{
    /// <summary>
    /// Notifies when player receives an invitation. Second parameter shows that the player accepted the invitation
    /// from Google Play UI out side of Unity game, so the game can/should start the  game with Accept flow.
    /// </summary>
    /// <param name="invitation">Invitation data.</param>
    /// <param name="shouldAutoAccept">
    /// Indicates that the presentation of the invitation inbox
    /// succeeded and the user selected an invitation to accept. If this
    /// is <c>true</c>, the game should start the quick game using with the
    /// accept flow (e.g. use InvitationId when setting up connection).
    /// If <c>false</c>, this invitation was received in the background
    /// and the game should display an in-game notification.
    /// </param>
    public delegate void InvitationReceivedDelegate(Invitation invitation, bool shouldAutoAccept);
}
