namespace Branevia.Pepe.Common.MVVM.Bindings
{
    /// <summary>
    /// An alliance flag as the views bind it: the asset ids of its source image and its palette.
    /// </summary>
    public struct AllianceFlagSourceAndPaletteAssetIds
    {
        public readonly string FlagSourceAssetId;
        public readonly string FlagPaletteAssetId;

        public AllianceFlagSourceAndPaletteAssetIds(string flagSourceAssetId, string flagPaletteAssetId)
        {
            FlagSourceAssetId = flagSourceAssetId;
            FlagPaletteAssetId = flagPaletteAssetId;
        }
    }
}
