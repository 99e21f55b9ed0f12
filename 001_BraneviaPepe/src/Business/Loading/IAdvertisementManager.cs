/*
 * Its one member initializes advertising.
 */
namespace Branevia.Pepe.Business.Loading
{
    public interface IAdvertisementManager
    {
        void Initialize();
    }
}
