/*
 * Gives the base content manager the skill files' names and folders. It also answers the server's
 * version response with the skills version and the CDN folder to fetch from. The base class does
 * the checking, downloading and unpacking.
 */
using Pepe.Client.Services.Transport.GameContentVersion;
using UnityEngine;

namespace Branevia.Pepe.Common.FileManagement.Prank.Skills
{
    /// <summary>
    /// The battle's skill files, kept up to date by the base class's version check and download.
    /// </summary>
    public class OnlinePrankSkillContentManager : BaseStaticContentManager, IPrankSkillContentManager
    {
        /// <summary>
        /// These folders are relative. The constructor puts them under the read-only streaming
        /// assets path and under the writable persistent data path.
        /// </summary>
        private const string _internalFolder = "PrankSkillsData/";
        private const string _contentFolder = "PrankSkillsData/Content/";

        public OnlinePrankSkillContentManager()
            : base(new BaseStaticContentManagerCtorData
            {
                VersionFilename = "PrankSkillsVersion.data",
                StreamingVersionFolder = Application.streamingAssetsPath + "/" + _internalFolder,
                PersistentVersionFolder = Application.persistentDataPath + "/" + _internalFolder,
                CompressedContentFilename = "PrankSkillsCompressed.tgz",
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
            // Takes the PrankSkills version from the response. The download folder is the
            // response's CdnPath followed by the skills folder.
            string version = response.GameContentInfo.GameContentVersion[TEGameContentType.PrankSkills];
            return new DefaultStaticContentCdnConfig("https://" + response.GameContentInfo.CdnPath + "/prankskills/", version);
        }
    }
}
