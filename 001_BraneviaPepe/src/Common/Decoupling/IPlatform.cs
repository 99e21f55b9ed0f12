/*
 * Reports the name of the current platform as a string.
 */
namespace Branevia.Pepe.Common.Decoupling
{
    public interface IPlatform
    {
        string GetPlatformName();
    }
}
