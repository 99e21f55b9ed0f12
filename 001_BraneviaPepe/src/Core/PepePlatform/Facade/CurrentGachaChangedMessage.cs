/*
 * Message carrying an updated GIGacha, set once in the constructor and read-only to receivers
 * afterwards.
 */
using Branevia.Pepe.Core.PepePlatform.Services.GameItem.Model;

namespace Branevia.Pepe.Core.PepePlatform.Facade
{
    public class CurrentGachaChangedMessage
    {
        public GIGacha UpdatedGacha { get; private set; }
        public CurrentGachaChangedMessage(GIGacha updatedGacha)
        {
            UpdatedGacha = updatedGacha;
        }
    }
}
