/*
 * Gives the base content manager the stats file's names and folders. It also answers the server's
 * version response with the stats version and the CDN folder to fetch from. The base class does
 * the checking, downloading and unpacking.
 */
using Pepe.Client.Services.Transport.GameContentVersion;
using UnityEngine;

namespace Branevia.Pepe.Common.FileManagement.Prank.Stats
{
    /// <summary>
    /// The battle's character stats file, kept up to date by the base class's version check and download.
    /// </summary>
    public class OnlinePrankStatsContentManager : BaseStaticContentManager, IPrankStatsContentManager
    {
        /// <summary>
        /// These folders are relative. The constructor puts them under the read-only streaming
        /// assets path and under the writable persistent data path.
        /// </summary>
        private const string _internalFolder = "PrankStatsData/";
        private const string _contentFolder = "PrankStatsData/Content/";

        public OnlinePrankStatsContentManager()
            : base(new BaseStaticContentManagerCtorData
            {
                VersionFilename = "PrankStatsVersion.data",
                StreamingVersionFolder = Application.streamingAssetsPath + "/" + _internalFolder,
                PersistentVersionFolder = Application.persistentDataPath + "/" + _internalFolder,
                CompressedContentFilename = "PrankStatsCompressed.tgz",
                StreamingCompressedContentFolder = Application.streamingAssetsPath + "/" + _contentFolder,
                PersistentContentInflateFolder = Application.persistentDataPath + "/" + _contentFolder
            })
        {
        }

        /// <summary>
        /// Always true. What an essential manager means is decided by the base class.
        /// </summary>
        public override bool IsEssentialManager
        {
            get { return true; }
        }

        public override IStaticContentCdnConfig GetConfig(TGetGameContentVersionConfigResponse response)
        {
            // Takes the PrankStats version from the response. The download folder is the
            // response's CdnPath followed by the stats folder.
            string version = response.GameContentInfo.GameContentVersion[TEGameContentType.PrankStats];
            return new DefaultStaticContentCdnConfig("https://" + response.GameContentInfo.CdnPath + "/prankstats/", version);
        }
    }
}
