/*
 * An editable asset with upload and download locations; the platform URLs join CloudFrontUrl,
 * BaseRemotePath and a platform folder with no separator added between them.
 */
using UnityEngine;

namespace Branevia.Pepe.Common.AssetFileSystem.Uploader
{
    public class AssetUploaderConfiguration : ScriptableObject
    {
        public string S3Bucket;
        public string CloudFrontUrl;
        public string BaseRemotePath;
        public string RemoteUrlAndroid { get { return CloudFrontUrl + BaseRemotePath + "android/"; } }
        public string RemoteUrliOS { get { return CloudFrontUrl + BaseRemotePath + "ios/"; } }
        public string ProgressBarTitle;
        public string LocalServerUrl;
        public string TempBundleDirectory;
    }
}
