/*
 * The result of joining an alliance: a success flag and two nullable error fields, one custom
 * error type and one client error type, so either can be left unset.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;
using Pepe.Client.Services.Transport.alliance;
using Pepe.Client.Services.Transport.error;

namespace Branevia.Pepe.Business.UI.Alliance.Data
{
    public struct AllianceTempInfo
    {
        public TECustomErrorType? CustomErrorType;
        public EClientErrorType? EClientErrorType;
        public bool IsJoinAllianceSuccess;
    }
}
