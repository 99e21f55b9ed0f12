/*
 * A deep link turned into one action that can be executed.
 */
namespace Branevia.Pepe.Business.Manager.DeepLink.Commands
{
    public interface IDeepLinkCommand
    {
        void Execute();
    }
}
