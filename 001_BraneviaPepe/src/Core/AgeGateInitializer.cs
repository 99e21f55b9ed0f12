/*
 * Decides whether the game starts based on an age stored in player prefs. If the stored age is at
 * least 13, Awake loads the initialization scene at once. Otherwise Start waits one frame and then
 * shows either the too-young state (an age was stored but is under 13) or the age selection state
 * (no age stored, which reads as 0). HandleSelectedAge stores a newly chosen age and follows the
 * same two paths. The too-young path resets the stored age to 0, so the player is asked for an age
 * again next time.
 */
using System.Collections;
using Branevia.UI.Base;
using Branevia.Pepe.Core.Storage.PersistenceServices;
using Branevia.Pepe.Common.Util;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Branevia.Pepe.Core
{
	public class AgeGateInitializer : MonoBehaviour
	{
		public const int ValidAge = 13;

		private static readonly PlayerPrefsPersistenceService _prefsService;

		static AgeGateInitializer()
		{
			_prefsService = new PlayerPrefsPersistenceService();
		}

		public static int SelectedAge
		{ 
			get => PlayerPrefsPersistenceService.GetInt(EPersistentDataKey.CoppaSelectedAge, 0); 
			set
			{
				PlayerPrefsPersistenceService.SetInt(EPersistentDataKey.CoppaSelectedAge, value);
				// The new age is saved right away so it stays stored if the app closes soon after.
				PlayerPrefsPersistenceService.Save();
			}
		}

		public static bool HasSelectedAge => SelectedAge > 0;

		public static bool IsSelectedAgeValid => SelectedAge >= ValidAge;

		[UsedImplicitly]
		private void Awake()
		{
			if (Application.isEditor)
			{
				Application.runInBackground = true;
			}

			if (IsSelectedAgeValid)
			{
				StartGame();
			}
		}

		[UsedImplicitly]
		private IEnumerator Start()
		{
			yield return null;

			// If Awake has already started the game, this check fails and no UI state is shown.
			if (!IsSelectedAgeValid)
			{
				if (HasSelectedAge)
				{
					TooYoungToPlay();
				}
				else
				{
					UIManager.Instance.ChangeState("SELECT_AGE");
				}
			}
		}

		public static void HandleSelectedAge(int selectedAge)
		{
			SelectedAge = selectedAge;

			if (IsSelectedAgeValid)
			{
				StartGame();
			}
			else
			{
				TooYoungToPlay();
			}
		}

		private static void StartGame()
		{
			SceneManager.LoadScene("scene_initialization");
		}

		private static void TooYoungToPlay()
		{
			SelectedAge = 0;

			UIManager.Instance.ChangeState("TOO_YOUNG_TO_PLAY");
		}

		public static void ShowPrivacyAndTerms()
		{
			UIManager.Instance.ChangeState("TERMS_PRIVACY");
		}

		public static void OpenPrivacyPolicy()
		{
			Application.OpenURL(Resources.Load<ExternalUrlsConfiguration>("data/ExternalUrlsConfiguration").PrivacyPolicy);
		}

		public static void OpenTermsAndConditions()
		{
			Application.OpenURL(Resources.Load<ExternalUrlsConfiguration>("data/ExternalUrlsConfiguration").TermsOfAndConditions);
		}
	}
}
