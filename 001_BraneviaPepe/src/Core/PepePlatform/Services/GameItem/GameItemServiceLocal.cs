/*
 * Local game item service whose Initialize does nothing but mark the service as initialized.
 */
namespace Branevia.Pepe.Core.PepePlatform.Services.GameItem
{
    public class GameItemServiceLocal : BaseGameItemService
    {
        public GameItemServiceLocal(ClientServices pParent) : base(pParent)
        {
        }

        public override void Initialize()
        {
            Initialized = true;
        }
    }
}
