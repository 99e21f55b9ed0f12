/*
 * Holds the tutorial content file names and folder paths. The folders are built from the Unity
 * editor Assets folder, the standalone data path, the streaming assets path and the persistent
 * data path.
 */
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform.Services.Tutorial
{
	public static class TutorialContentConstants
	{
		/// <summary>
		/// Matches the file name that LoadContentFromDisk appends to the content folder.
		/// </summary>
		public const string BaseFilename = "ftue_models.json";
		public const string VersionFilename = "FtueVersion.data";
		public const string CompressedFilename = "FtueModelsCompressed.tgz";
		public const string InitialDataFolder = "FtueData/";

		private const string _internalFolder = "FtueData/";
		private const string _compressedFolder = "FtueData/Content/";

		// Editor folders.
		public static string EditorStreamingVersionFolder = "Assets/" + _internalFolder;
		/// <summary>
		/// The local manager uses this as its ContentFolder.
		/// </summary>
		public static string EditorStreamingCompressedFolder = "Assets/" + _compressedFolder;

		// Standalone build folders.
		public static string BuildStreamingVersionFolder = Application.dataPath + "/StreamingAssets/" + _internalFolder;
		/// <summary>
		/// These are static fields rather than constants because the Application paths are only
		/// known at runtime. They are computed when the class is first used.
		/// </summary>
		public static string BuildStreamingCompressedFolder = Application.dataPath + "/StreamingAssets/" + _compressedFolder;

		// Runtime folders.
		public static string StreamingAssetsVersionFolder = Application.streamingAssetsPath + "/" + _internalFolder;
		public static string StreamingAssetsCompressedFolder = Application.streamingAssetsPath + "/" + _compressedFolder;
		/// <summary>
		/// The online manager keeps the version file here and inflates the downloaded archive into
		/// the content folder on the next line.
		/// </summary>
		public static string PersistentVersionFolder = Application.persistentDataPath + "/" + _internalFolder;
		public static string PersistentContentFolder = Application.persistentDataPath + "/" + _compressedFolder;
	}
}
