/*
 * Rebuilds two maps from three sources: one from bundle name to hash, and one from bundle name to
 * the folder that holds it. The sources are the streaming-assets bundles, the downloaded bundles
 * and the expected hashes in updatedEntries. A first pass admits each streaming-assets bundle
 * whose hash equals its expected hash. A second pass admits a downloaded bundle only when no
 * streaming copy was admitted and its hash also matches, and it sends every other downloaded
 * bundle to the injected deleter. Because of this order, a matching streaming copy takes
 * precedence over a download.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Branevia.Pepe.Common.AssetBundleSystem;

namespace Branevia.Pepe.Common.AssetFileSystem
{
	public class AssetFileSystemUpdater
	{
		private IBundleDeleter _fileDeleter;
		
		public AssetFileSystemUpdater(IBundleDeleter fileDeleter)
		{
			_fileDeleter = fileDeleter;
		}
				
		public void Update(
			Dictionary<string, uint> updatedEntries, 
			Dictionary<string, uint> streamingAssetsFiles, 
			Dictionary<string, uint> downloadedFiles,
			ref LazyWritableDictionary<string, uint> files,
			ref Dictionary<string, string> bundlesPath)
		{
			// Only files is reset here; bundlesPath keeps earlier keys, and its path is
			// overwritten for each admitted name.
			files.Clear();
			
			var debugger = new AssetFileSystemUpdaterDebugger();

			foreach (var pInfo in streamingAssetsFiles)
			{
				var hash = 0u;

				if (!updatedEntries.TryGetValue(pInfo.Key, out hash))
				{
					continue;
				}

				if (hash != pInfo.Value)
				{
					continue;
				}
				
				SafeAdd(pInfo.Key, pInfo.Value, Application.streamingAssetsPath, ref files, ref bundlesPath);
			}
			
			foreach (var pInfo in downloadedFiles)
			{
				var hash = 0u;
				
				if(files.ContainsKey(pInfo.Key))
				{
					_fileDeleter.DeleteBundle(pInfo.Key);
				}
				else if (!updatedEntries.TryGetValue(pInfo.Key, out hash))
				{
					_fileDeleter.DeleteBundle(pInfo.Key);
				}		
				else if (!hash.Equals(pInfo.Value))
				{
					_fileDeleter.DeleteBundle(pInfo.Key);
				}
				else
				{			
					SafeAdd(pInfo.Key, pInfo.Value, AssetBundlePaths.AssetBundlesDownloadPath, ref files, ref bundlesPath);
				}
			}
		}
		
		// Safe Add or update
		private void SafeAdd(string key, uint hash, string path,  ref LazyWritableDictionary<string, uint> _files, ref Dictionary<string, string> _bundlesPath)
		{
			var fileHash = 0u;

			if (_files.TryGetValue(key, out fileHash))
			{
				if(fileHash != hash)
				{
					_files[key] = hash;
				}
			}
			else
			{
				_files.Add(key, hash);
			}
			
			if (_bundlesPath.ContainsKey(key))
			{
				_bundlesPath[key] = path;
			}
			else
			{
				_bundlesPath.Add(key, path);
			}
		}
	}
}
