/*
 * Registry of client sub-services: RegisterService and Get<T> store and fetch them by type.
 * PreInit, Initialize and Dispose surround their lifetime, and CriticalError takes a fatal error
 * raised by a calling sub-service.
 */
using Branevia.Pepe.Core.PepePlatform.Errors.ErrorHandlers;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Branevia.Pepe.Core.PepePlatform.Events;
using UnityEngine;

namespace Branevia.Pepe.Core.PepePlatform
{
    /// <summary>
    /// Status values for service progress, from Uninitialized through Requesting and Initializing
    /// to Ready or Error.
    /// </summary>
    public enum EStatus
    {
        Uninitialized,
        Requesting,
        Initializing,
        Ready,
        Error
    }


    /// <summary>
    /// Client Services
    /// </summary>
    public interface IClientServices
    {
        void AnalyticsUpdate();

        void CriticalError(IClientSubService pCaller, BaseServiceError error);

        void Dispose();

        T Get<T>(bool quiet = false) where T : IClientSubService;

        void Initialize();

        bool Initialized { get; }

        void PreInit();

        void RegisterService<T>(IClientSubService objInstance) where T : IClientSubService;
    }
}
