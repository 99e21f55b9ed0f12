/*
 * Fetches tutorial content through the shared static-content base class, which is given the
 * tutorial's version file, archive name and folders. GetConfig turns the server's content-version
 * response into a CDN config and records the tutorial's content version. After a version check
 * finds the local copy current, or after a file update succeeds, the manager's own handlers reload
 * the models from disk. Models and TutorialVersion stay null until one of those events reports
 * success.
 */
using Branevia.Pepe.Common.FileManagement;
using Pepe.Client.Services.Transport.GameContentVersion;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.Tutorial
{
	public class OnlineTutorialContentManager : BaseStaticContentManager, ITutorialContentManager
	{
		public OnlineTutorialContentManager()
			: base(GetCtorData())
		{
			// Subscribes to the base class's own events so the models are reloaded as soon as the
			// base reports a result.
			MatchVersionFinished += OnMatchVersionFinished;
			UpdateFilesFinished += OnUpdateFilesFinished;
		}

		public override bool IsEssentialManager
		{
			get { return true; }
		}

		public string ContentVersion { get; private set; }

		public TutorialModelsContent Models { get; private set; }

		public string TutorialVersion { get; private set; }

		private void OnUpdateFilesFinished(object sender, UpdateFilesEventArgs e)
		{
			if (e.Success)
			{
				Models = TutorialModelsContent.LoadContentFromDisk();
				// LoadContentFromDisk returns null on a failed read or parse, so TutorialVersion
				// then becomes null as well.
				TutorialVersion = Models?.TutorialVersion;
			}
		}

		private void OnMatchVersionFinished(object sender, MatchVersionEventArgs e)
		{
			// A mismatched version does not load anything here. Loading then waits for a
			// successful UpdateFiles.
			if (e.Success && e.MatchesVersion)
			{
				Models = TutorialModelsContent.LoadContentFromDisk();
				TutorialVersion = Models?.TutorialVersion;
			}
		}

		public override IStaticContentCdnConfig GetConfig(TGetGameContentVersionConfigResponse response)
		{
			string cdnPath = response.GameContentInfo.CdnPath;
			// The version for the tutorial content type is read from the response's per-type table
			// and is then passed to the CDN config.
			ContentVersion = response.GameContentInfo.GameContentVersion[TEGameContentType.FreeToPlayTutorialV2];
			// The URL is the https scheme, then the response's CDN host path, then the tutorial
			// folder.
			string assetBundleBaseUrl = "https://" + cdnPath + "/ftue/";
			DefaultStaticContentCdnConfig cdnConfig = new DefaultStaticContentCdnConfig(assetBundleBaseUrl, ContentVersion);
			return cdnConfig;
		}

		/// <summary>
		/// This is static because it supplies the base constructor's argument before the instance
		/// exists.
		/// </summary>
		private static BaseStaticContentManagerCtorData GetCtorData()
		{
			BaseStaticContentManagerCtorData data = new BaseStaticContentManagerCtorData
			{
				VersionFilename = "FtueVersion.data",
				StreamingVersionFolder = TutorialContentConstants.StreamingAssetsVersionFolder,
				PersistentVersionFolder = TutorialContentConstants.PersistentVersionFolder,
				CompressedContentFilename = "FtueModelsCompressed.tgz",
				StreamingCompressedContentFolder = TutorialContentConstants.StreamingAssetsCompressedFolder,
				PersistentContentInflateFolder = TutorialContentConstants.PersistentContentFolder
			};
			return data;
		}
	}
}
