/*
 * Base for chained deep link commands: Execute runs the optional parent command first, recursively
 * through its own parents, and then this command's Run.
 */
namespace Branevia.Pepe.Business.Manager.DeepLink.Commands
{
    public abstract class BaseDeepLinkCommand : IDeepLinkCommand
    {
        private readonly IDeepLinkCommand _parent;

        protected abstract void Run();

        protected BaseDeepLinkCommand(IDeepLinkCommand command = null)
        {
            _parent = command;
        }

        public void Execute()
        {
            if (_parent != null)
            {
                _parent.Execute();
            }

            Run();
        }
    }
}
