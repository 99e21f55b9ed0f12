/*
 * Plain data classes for error notifications. The main message carries severity, behaviour,
 * service, code, text, title and a close callback, and ReturnToCityBuilder defaults to true unless
 * a sender clears it.
 */
using System;
using Branevia.Pepe.Core.PepePlatform.Errors;
using Branevia.Pepe.Core.PepePlatform.Errors.ServiceErrors;
using Pepe.Client.Services.Transport.error;

namespace Branevia.Pepe.Core.PepePlatform.Events
{
    public class ErrorNotificationMessage
    {
        public EErrorSeverity Severity;
        public EErrorBehaviour Behaviour;
        public EServiceErrorGroup Service;
        public int Code;
        public string Message;
        public Action OnCloseCallback;
        public string Title;
        public bool ReturnToCityBuilder = true;
    }

    public class AllianceErrorNotificationMessage
    {
        public EClientErrorType? EClientErrorType { get; set; }
        public TECustomErrorType? TECustomErrorType { get; set; }
    }
}
