/*
 * Holds the tutorial model that Unity's JsonUtility reads from a JSON file on disk. Each step
 * keeps its own data as a raw JSON string, which the tutorial service parses later with a
 * different mapper.
 */
using System;
using System.Collections.Generic;
using Branevia.Pepe.Common.FileManagement;

namespace Branevia.Pepe.Core.PepePlatform.Services.Tutorial
{
	[Serializable]
	public class TutorialModelsContent
	{
		public List<StepConfigContent> StepConfigList = new List<StepConfigContent>();

		public string TutorialVersion;

		public string MarkerConfig;

		public string FeatureMarkerConfig;

		private const int _clientVersionBase = 10000;

		public static TutorialModelsContent LoadContentFromDisk(string path = null)
		{
			// A null or empty path falls back to the registered tutorial manager's ContentFolder
			// plus the models file name. This lookup sits outside the try, so its exceptions are
			// not caught.
			if (string.IsNullOrEmpty(path))
			{
				string folder = PepeStaticContentManager.Instance.GetManager<ITutorialContentManager>().ContentFolder;
				path = folder + "/ftue_models.json";
			}

			try
			{
				byte[] bytes = System.IO.File.ReadAllBytes(path);
				string json = System.Text.Encoding.UTF8.GetString(bytes);

				TutorialModelsContent content = UnityEngine.JsonUtility.FromJson<TutorialModelsContent>(json);
				return content;
			}
			catch (Exception e)
			{
				// Any read or parse failure is logged and returns null, so every caller must check
				// for null.
				UnityEngine.Debug.Log("Could not load tutorial models from disk: " + e);
				return null;
			}
		}
	}

	[Serializable]
	public class StepConfigContent
	{
		/// <summary>
		/// StepId is used both to look up the player's inventory item and as the key for parsed
		/// step data.
		/// </summary>
		public string StepId;
		public string StepName;
		public string StepData;
	}
}
