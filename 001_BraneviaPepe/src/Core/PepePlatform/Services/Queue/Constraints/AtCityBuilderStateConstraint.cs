/*
 * Execution constraint that passes only while the UI is at the city builder state alone.
 */
using Branevia.Pepe.Common.Util.UI;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints
{
    public class AtCityBuilderStateConstraint : IExecutionConstraint
    {
        public bool Check() => UIManagerUtils.IsAtCityBuilderUIStateOnly();
    }
}
