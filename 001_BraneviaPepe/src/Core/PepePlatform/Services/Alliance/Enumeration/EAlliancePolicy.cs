/*
 * Alliance join policy. UnknownPolicy is 2, while the zero default is Open.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration
{
    public enum EAlliancePolicy
    {
        Open       = 0,
        InviteOnly = 1,
        UnknownPolicy  = 2
    }
}
