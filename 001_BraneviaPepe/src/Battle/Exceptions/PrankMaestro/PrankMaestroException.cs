/*
 * Derives from PrankGameplayException, so handlers catching that type also catch this one.
 */
namespace Branevia.Pepe.Battle.Exceptions.PrankMaestro
{
    public class PrankMaestroException : PrankGameplayException
    {
        public PrankMaestroException(string msg) : base(msg)
        {
        }        
    }
}
