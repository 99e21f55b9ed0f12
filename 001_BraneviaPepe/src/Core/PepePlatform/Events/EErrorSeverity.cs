/*
 * Three severity levels whose implicit values order them Info, Warning, Error.
 */
namespace Branevia.Pepe.Core.PepePlatform.Events
{
    public enum EErrorSeverity
    {
        Info,
        Warning,
        Error
    }
}
