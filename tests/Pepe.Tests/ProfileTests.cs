/*
 * Two tests drive the profile screens of the shared game through the view model methods the
 * buttons call. They pump the game with RunUntil and compare what the screens show with the
 * server's player record. The first test renames the player through the edit popup, then calls
 * AccountSystem directly with a name the server refuses. The second test makes the server fail the
 * title change once and checks the error popup. It then puts back the regular profile handlers,
 * closes the popup and retries. The fixture is shared, so the name test leaves the player named
 * Rookie with one name change.
 */
using System.Linq;
using Branevia.Pepe.Business.UI;
using Branevia.Pepe.Business.UI.PlayerProfile;
using Branevia.Pepe.Core.PepePlatform.Services.Account;
using Branevia.Pepe.Business.UI.Notifications;
using Branevia.Pepe.Common.Localization;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.UI.Base;
using Frictionless;
using GameServer;
using Pepe.Client.Services.Service.Title;
using UnityEngine.EventSystems;
using Xunit;

namespace Pepe.Tests
{
    /// <summary>The player's profile from the home screen's header: its name changed, its title chosen.</summary>
    [Collection("Engine")]
    public class ProfileTests : IClassFixture<GameFixture>
    {
        private readonly GameFixture _game;

        public ProfileTests(GameFixture game)
        {
            _game = game;
        }

        /// <summary>
        /// Includes inactive children, so views of states not shown yet can be found.
        /// </summary>
        private static T View<T>() where T : UnityEngine.Component
        {
            return UIManager.Instance.GetComponentInChildren<T>(true);
        }

        [Fact]
        public void TheOwnProfileShowsTheAccountAndItsNameChangesForFreeOnceButNotToABlankOne()
        {
            View<UIViewModel>().OnPlayerNamePressed();
            var profile = View<PlayerProfileViewModel>();
            // ActivatorElements reaching 1 marks a loaded profile; the same check waits for the
            // reload after the rename.
            Assert.True(_game.RunUntil(() => profile.ActivatorElements.Value == 1), "profile not loaded: " + profile.ActivatorElements.Value);
            Assert.Equal(_game.Player.Name, profile.Name.Value);
            Assert.Equal(1, profile.Level.Value);
            // The player's league banner and standing: the server's one player, first of the bronze league with no trophies.
            Assert.True(_game.RunUntil(() => profile.HasLeague.Value), "no league banner");
            Assert.Equal(("Bronze league", "1"), (profile.LeagueTitle.Value, profile.LeagueNumber.Value));
            Assert.Equal(("0", "1", "0"), (profile.Trophies.Value, profile.Position.Value, profile.HighestTrophies.Value));

            profile.OnChangeNamePressed();
            var edit = View<EditPlayerNameViewModel>();
            Assert.True(_game.RunUntil(() => !edit.Loading.Value), "name config not loaded");
            // The first rename is free; afterwards the server counts one name change.
            Assert.True(edit.IsFree.Value);
            edit.PlayerNameChanged("");
            // A blank name disables confirm, so nothing is sent for it.
            Assert.False(edit.ConfirmEnabled.Value);
            edit.PlayerNameChanged("Rookie");
            Assert.True(edit.ConfirmEnabled.Value);
            edit.OnConfirmButtonPressed();

            Assert.True(_game.RunUntil(() => profile.Name.Value == "Rookie" && profile.ActivatorElements.Value == 1), "profile not reloaded: " + profile.Name.Value);
            Assert.Equal("Rookie", AccountSystem.Instance.Name);
            Assert.Equal("Rookie", _game.Player.Name);
            Assert.Equal(1, _game.Player.NameChanges);

            // The name chosen in the first naming popup (ChooseYourNamePopupViewModel.Confirm): one the server refuses stays unset.
            bool? accepted = null;
            // The callback receives false and both the client and the server keep the previous
            // name.
            AccountSystem.Instance.ChangePlayerName("B", ok => accepted = ok);
            Assert.True(_game.RunUntil(() => accepted.HasValue));
            Assert.False(accepted.Value);
            Assert.Equal("Rookie", AccountSystem.Instance.Name);
            Assert.Equal("Rookie", _game.Player.Name);
        }

        [Fact]
        public void ATitleThePlayerHoldsBecomesTheActiveOneShownOnTheProfileAndAChangeTheServerFailsShowsError()
        {
            View<UIViewModel>().OnPlayerNamePressed();
            var profile = View<PlayerProfileViewModel>();
            Assert.True(_game.RunUntil(() => profile.ActivatorElements.Value == 1), "profile not loaded");
            Assert.True(profile.CanEditTitle.Value);
            Assert.Equal("No title", ServiceFactory.Instance.Resolve<LocalizationService>().Localize(profile.Title.Value));

            // A change that the server answers with a plain HTTP 500: the ERROR popup, an unexpected client error, no title.
            _game.Server.Handle<ChangeActivePlayerTitle>(call => throw new ServiceError(500, "failed on purpose"));
            profile.OnEditTitlePressed();
            var titles = View<PlayerTitlesViewModel>();
            // The title's row, as the popup's list made it, tapped, and confirmed.
            Assert.Single(titles.GetComponentsInChildren<PlayerTitleItemViewModel>()).OnItemPressed();
            titles.OnConfirmButtonPressed();
            Assert.True(_game.RunUntil(() => UIManager.Instance.CurrentStates.Contains("ERROR")), "no ERROR: " + string.Join(",", UIManager.Instance.CurrentStates));
            Assert.Equal((int)EClientErrorType.UnexpectedError, View<ErrorNotificationViewModel>().ErrorCode.Value);
            Assert.Equal(("Error", "Something went wrong. Please try again."), (View<ErrorNotificationViewModel>().ErrorTitle.Value, View<ErrorNotificationViewModel>().ErrorMessage.Value));
            // The failed change left the server with no active title.
            Assert.Null(_game.Player.ActiveTitle);
            // The regular handlers are restored before the retry; otherwise the second confirm
            // would fail the same way.
            GameServer.Profile.Register(_game.Server);
            // The error popup's close button.
            ExecuteEvents.Execute<IPointerClickHandler>(View<ErrorNotificationViewModel>().transform.Find("CloseButton").gameObject, new PointerEventData(EventSystem.current), (handler, data) => handler.OnPointerClick((PointerEventData)data));
            Assert.DoesNotContain("ERROR", UIManager.Instance.CurrentStates);

            profile.OnEditTitlePressed();
            Assert.Equal(new[] { "title_rookie" }, titles.Items.Value.Select(t => t.Id));
            // The row tapped again: it is checked, and confirmed.
            PlayerTitleItemViewModel row = Assert.Single(titles.GetComponentsInChildren<PlayerTitleItemViewModel>());
            // Reopening the popup shows the row unchecked, so the failed attempt's selection did
            // not carry over.
            Assert.False(row.IsChecked.Value);
            row.OnItemPressed();
            Assert.True(row.IsChecked.Value);
            titles.OnConfirmButtonPressed();

            // The profile shows the localized title text, while the account and the server keep
            // the id title_rookie.
            Assert.True(_game.RunUntil(() => profile.Title.Value == "Rookie" && profile.ActivatorElements.Value == 1), "title not shown: " + profile.Title.Value);
            Assert.Equal("title_rookie", AccountSystem.Instance.TitleId);
            Assert.Equal("title_rookie", _game.Player.ActiveTitle);
        }
    }
}
