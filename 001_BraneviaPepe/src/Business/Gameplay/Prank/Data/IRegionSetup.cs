/*
 * Region configuration lookup by index or by hash, lists of every region hash and scene name, a
 * Preload step and an Instance property that returns the RegionSetup.
 */
namespace Branevia.Pepe.Business.Gameplay.Prank.Data
{
    public interface IRegionSetup
    {
        RegionSetup Instance { get; }
        
        RegionConfig GetRegion(int index);
        RegionConfig GetRegion(string regionHash);
        string[] GetRegionHashes();
        string[] GetRegionSceneNames();
        
        void Preload();
    }
}
