/*
 * Why a crate contest changed, with explicit values zero to two.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Revenge
{
    public enum ECrateContestUpdateReason
    {
        None = 0,
        Modify = 1,
        Remove = 2
    }
}
