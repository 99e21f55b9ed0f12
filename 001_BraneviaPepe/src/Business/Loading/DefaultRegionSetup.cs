using Branevia.Pepe.Business.Gameplay.Prank.Data;
using System;

namespace Branevia.Pepe.Business.Loading
{
    /// <summary>
    /// Adapter over RegionSetup. Every call reads RegionSetup.Instance fresh, so nothing is cached
    /// here.
    /// </summary>
    public class DefaultRegionSetup : IRegionSetup
    {
        #region Public methods

        /// <summary>
        /// Gets the current instance.
        /// </summary>
        public RegionSetup Instance
        {
            get
            {
                return RegionSetup.Instance;
            }
        }

        /// <summary>
        /// Gets the region.
        /// </summary>
        /// <returns>The region.</returns>
        public RegionConfig GetRegion (int index)
        {
            return RegionSetup.Instance.GetRegion (index);
        }

        /// <summary>
        /// Gets the region.
        /// </summary>
        /// <returns>The region.</returns>
        public RegionConfig GetRegion (String regionHash)
        {
            return RegionSetup.Instance.GetRegion (regionHash);
        }

        /// <summary>
        /// Returns a list of regions hash names.
        /// </summary>
        /// <returns>The region hashes.</returns>
        public String[] GetRegionHashes ()
        {
            return RegionSetup.Instance.GetRegionHashes ();
        }

        /// <summary>
        /// Returns a list of region scenes name.
        /// </summary>
        /// <returns>The region names.</returns>
        public String[] GetRegionSceneNames ()
        {
            return RegionSetup.Instance.GetRegionSceneNames ();
        }

        /// <summary>
        /// Preload this instance.
        /// </summary>
        public void Preload ()
        {
            // Preload is static on RegionSetup, so it can run before Instance is used.
            RegionSetup.Preload ();
        }
        #endregion
    }
}
