/*
 * Serves tutorial content from a fixed editor folder with no download or version check. Initialize
 * loads the models once, and each later call only raises the success event again. MatchVersion and
 * UpdateFiles report success at once through their events. Code that waits on IsUpToDate, such as
 * the online tutorial service, is released once MatchVersion has run.
 */
using System;
using Branevia.Pepe.Common.FileManagement;
using Pepe.Client.Services.Transport.GameContentVersion;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.Tutorial
{
	public class LocalTutorialContentManager : ITutorialContentManager
	{
		public LocalTutorialContentManager()
		{
		}

		public event EventHandler<InitializationEventArgs> InitializationFinished;

		public event EventHandler<MatchVersionEventArgs> MatchVersionFinished;

		public event EventHandler<UpdateFilesEventArgs> UpdateFilesFinished;

		public string ContentFolder { get; private set; }

		public string ContentVersion
		{
			get
			{
				// A fixed string, because this manager never reads a server or CDN version.
				return "local_debug_version";
			}
		}

		public bool IsEssentialManager
		{
			get { return true; }
		}

		public bool IsInitialized { get; private set; }

		/// <summary>
		/// Only MatchVersion sets this here, so it stays false until that call.
		/// </summary>
		public bool IsUpToDate { get; set; }

		public TutorialModelsContent Models
		{
			get { return _tutorialModels; }
		}

		public string TutorialVersion { get; private set; }

		public void Initialize()
		{
			// A second Initialize skips the disk read and only signals success again.
			if (IsInitialized)
			{
				OnInitializationFinished(true);
				return;
			}
			IsInitialized = true;
			// With no path, LoadContentFromDisk builds its path from the registered tutorial
			// manager's ContentFolder, so the folder is assigned before the load.
			ContentFolder = TutorialContentConstants.EditorStreamingCompressedFolder;
			_tutorialModels = TutorialModelsContent.LoadContentFromDisk();
			TutorialVersion = _tutorialModels.TutorialVersion;
			OnInitializationFinished(true);
		}

		public IStaticContentCdnConfig GetConfig(TGetGameContentVersionConfigResponse response)
		{
			// MatchVersion and UpdateFiles ignore the config, so a default instance is enough.
			return new DefaultStaticContentCdnConfig();
		}

		public void MatchVersion(IStaticContentCdnConfig cdnConfig)
		{
			IsUpToDate = true;
			// Reports both a successful check and a matching version.
			OnMatchVersionFinished(true, true);
		}

		public void UpdateFiles(IStaticContentCdnConfig cdnConfig)
		{
			OnUpdateFilesFinished(true);
		}

		private void OnInitializationFinished(bool wasSuccessful)
		{
			// Raising is skipped when nothing is subscribed.
			if (InitializationFinished != null)
			{
				InitializationFinished(this, new InitializationEventArgs(wasSuccessful));
			}
		}

		private void OnMatchVersionFinished(bool wasSuccessful, bool matchesVersion)
		{
			if (MatchVersionFinished != null)
			{
				MatchVersionFinished(this, new MatchVersionEventArgs(wasSuccessful, matchesVersion));
			}
		}

		private void OnUpdateFilesFinished(bool wasSuccessful)
		{
			if (UpdateFilesFinished != null)
			{
				UpdateFilesFinished(this, new UpdateFilesEventArgs(wasSuccessful));
			}
		}

		private TutorialModelsContent _tutorialModels;
	}
}
