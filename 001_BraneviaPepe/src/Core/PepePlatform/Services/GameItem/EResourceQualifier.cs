/*
 * Resource quality tiers with ascending values, from Common at 0 to VeryRare at 3.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    public enum EResourceQualifier
    {
        Common      = 0,
        Uncommon    = 1,
        Rare        = 2,
        VeryRare    = 3
    }
}
