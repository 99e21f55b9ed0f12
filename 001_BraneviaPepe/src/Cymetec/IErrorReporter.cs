/*
 * Contract for an error reporter that is set up from CymetecPlatformConfig and then given
 * identity, custom data, log lines, exceptions and raw error text.
 */
using System;

namespace Cymetec
{
    public interface IErrorReporter
    {
        void Init(CymetecPlatformConfig config);
        void Log(String message);
        void SetTitanToken(String titanToken);
        void SetCustomData(String category, String attributeName, String attributeValue);
        void SetUserName(String username);
        void ReportException(Exception exception);
        void ReportError(String condition, String stackTrace, String type);
    }
}
