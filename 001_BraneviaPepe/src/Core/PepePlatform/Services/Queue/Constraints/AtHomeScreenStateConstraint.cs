/*
 * Execution constraint that passes only while the UI is at the home screen state alone.
 */
using Branevia.Pepe.Common.Util.UI;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints
{
    public class AtHomeScreenStateConstraint : IExecutionConstraint
    {
        public bool Check() => UIManagerUtils.IsAtHomeScreenUIStateOnly();
    }
}
