/*
 * Converts the transport alliance policy into the client enum: open maps to Open and invite to
 * InviteOnly. Any other value returns UnknownPolicy instead of throwing.
 */
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;

namespace Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration
{
    public static class AlliancePolicy
    {
        public static EAlliancePolicy ConvertAlliancePolicy(TEAlliancePolicy TEAlliancePolicy)
        {
            switch (TEAlliancePolicy)
            {
                case TEAlliancePolicy.TIE_OPEN:
                    return EAlliancePolicy.Open;
                case TEAlliancePolicy.TIE_INVITE:
                    return EAlliancePolicy.InviteOnly;
            }
            return EAlliancePolicy.UnknownPolicy;
        }
    }
}
