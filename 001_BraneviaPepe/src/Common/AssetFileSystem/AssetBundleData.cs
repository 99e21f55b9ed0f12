/*
 * Holds one bundle's metadata and turns it into the two transport messages. ToBundleData carries
 * every wire field, while ToContentData keeps only the integrity check and the local path.
 * FilePath is copied into neither message.
 */
using Pepe.Client.Services.Transport.Bundle.V1.Register;
using Pepe.Client.Services.Transport.Bundle.V1.TestContent;
using System.Collections.Generic;

namespace Branevia.Pepe.Common.AssetFileSystem
{
    public class AssetBundleData
    {
        #region Public Properties

        public string RemotePath { get; set; }
        public List<string> Flags { get; set; }
        public string IntegrityCheck { get; set; }
        public string LocalPath { get; set; }
        public long Size { get; set; }
        /// <summary>
        /// Auxiliar path used to create a bundle data from a local file.
        /// It do not transmit through the wire.
        /// </summary>
        public string FilePath { get;  set; }
        #endregion Public Properties

        #region Constructors

        public AssetBundleData()
        {
        }

        #endregion Constructors

        #region Public Methods
        public  TBundleData ToBundleData()
        {
            return new TBundleData
            {
                RemotePath = RemotePath,
                Flags = Flags,
                IntegrityCheck = IntegrityCheck,
                LocalPath = LocalPath,
                Size = Size,
            };
        }
        /// <summary>
        /// Only two fields are set here, so Flags, RemotePath and Size keep TContentData's
        /// defaults.
        /// </summary>
        public  TContentData ToContentData()
        {
            return new TContentData
            {
                IntegrityCheck = IntegrityCheck,
                LocalPath = LocalPath,
            };
        }
        #endregion Public Methods
    }
}
