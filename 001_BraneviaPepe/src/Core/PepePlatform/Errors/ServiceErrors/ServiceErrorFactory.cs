/*
 * Builds BaseServiceError subclasses from server error responses, store purchase results and
 * client error codes, reached through a lazily created shared Instance. Three overloads wrap their
 * inputs directly. The ErrorResponse overload sorts a response by its Code and then by its custom
 * error type, and hands off to the ServerError or ClientError overloads. Any response it cannot
 * place ends as a client UnexpectedError.
 */
using Branevia.Pepe.Core.PepePlatform.Services.Store;
using Pepe.Client.Services.Common.Model.Response;
using Pepe.Client.Services.Transport.error;
using System.Diagnostics;
using UnityEngine;

using Debug = UnityEngine.Debug;

namespace Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors
{
    public class ServiceErrorFactory
    {
        private static ServiceErrorFactory _instance;
        /// <summary>
        /// Created on the first read of Instance; the constructor is public, so separate instances
        /// can also be made.
        /// </summary>
        public static ServiceErrorFactory Instance =>
            _instance ?? (_instance = new ServiceErrorFactory());

        public ServiceErrorFactory()
        {
        }

        public BaseServiceError GetServiceError(EServiceErrorGroup serviceError, TECustomErrorType errorType, string message) {
            return new ServerError(serviceError, errorType, message);
        }

        public BaseServiceError GetServiceError(EServiceErrorGroup serviceError, EPurchaseProductResultCode serviceErrorResponse)
        {
            return new StoreError(serviceError, serviceErrorResponse);
        }

        public BaseServiceError GetServiceError(EServiceErrorGroup serviceError, EClientErrorType code)
        {
            return new ClientError(serviceError, code);
        }

        /// <summary>
        /// Checks run in a fixed order: connection codes, then maintenance, then ban types, then
        /// Code 299, and finally the UnexpectedError fallback.
        /// </summary>
        public BaseServiceError GetServiceError(EServiceErrorGroup serviceError, ErrorResponse serviceErrorResponse)
        {
            // A null response is logged and mapped to a client error, not thrown.
            if (serviceErrorResponse == null)
            {
                UnityEngine.Debug.LogError("[ERROR] Unexpected 'serviceErrorResponse == null'");
                return GetServiceError(serviceError, EClientErrorType.UnexpectedError);
            }

            switch (serviceErrorResponse.Code)
            {
                // These listed codes and 0 become ConnectionLostError even when a customError is
                // present, because the switch matches them before customError is read.
                case -1005:
                case -1004:
                case -1003:
                case -1001:
                case -1012:
                case -1009:
                case -1200:
                case 0:
                    return new ConnectionLostError(serviceErrorResponse.Code, serviceError);

                default:
                    if (serviceErrorResponse.customError != null)
                    {
                        if (serviceErrorResponse.customError.Type == TECustomErrorType.MAINTENANCE)
                        {
                            return new MaintenanceError(serviceErrorResponse.Code, serviceError);
                        }
                        else if (IsPlayerOrDeviceBanError(serviceErrorResponse.customError.Type))
                        {
                            // The ban error stores the custom error type as its integer code, not
                            // the response Code; for example, a Type of 1209 gives error 1209.
                            return new PlayerOrDeviceBannedError((int)serviceErrorResponse.customError.Type, serviceError);
                        }
                        else if (serviceErrorResponse.Code == 299)
                        {
                            return GetServiceError(
                                serviceError, 
                                serviceErrorResponse.customError.Type,
                                serviceErrorResponse.customError.Info
                            );
                        }
                    }
                    else
                    {
                        // The response has no customError and none of the connection codes, so the
                        // code is logged before returning UnexpectedError.
                        UnityEngine.Debug.LogErrorFormat("[ERROR] Unexpected 'serviceErrorResponse.Code == {0}'", serviceErrorResponse.Code);
                        return GetServiceError(serviceError, EClientErrorType.UnexpectedError);
                    }
                    // A custom error that matches none of the checks above lands here, and the
                    // method returns a client UnexpectedError.
                    break;
            }

            return GetServiceError(serviceError, EClientErrorType.UnexpectedError);
        }

        private bool IsPlayerOrDeviceBanError(TECustomErrorType errorType)
        {
            // Only these three type values count as ban errors.
            return (int)errorType == 1208 || (int)errorType == 1209 || (int)errorType == 1210;
        }
    }
}
