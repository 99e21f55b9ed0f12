/*
 * Reports the fixed platform name "android", whatever device the code runs on.
 */
namespace Branevia.Pepe.Common.Decoupling
{
    public class DefaultPlatform : IPlatform
    {
        public string GetPlatformName()
        {
            return "android";
        }
    }
}
