/*
 * Converts the transport membership state into the client enum, mapping new, joined, kicked and
 * left one-to-one. Any other transport value falls through to UnknowState, so an unmapped value
 * never throws.
 */
using Pepe.Client.Services.Transport.Data.Player.Item.Alliance;

namespace Branevia.Pepe.Core.PepePlatform.Services.Alliance.Enumeration
{
    public static class AllianceState
    {
        public static EStateInAlliance ConvertAllianceState(TEStateInAlliance TEStateInAlliance)
        {
            switch (TEStateInAlliance)
            {
                case TEStateInAlliance.TIA_NEW:
                    return EStateInAlliance.New;
                case TEStateInAlliance.TIA_JOINED:
                    return EStateInAlliance.Joined;
                case TEStateInAlliance.TIA_KICKED:
                    return EStateInAlliance.Kicked;
                case TEStateInAlliance.TIA_LEFT:
                    return EStateInAlliance.Left;
            }
            return EStateInAlliance.UnknowState;
        }
    }
}
