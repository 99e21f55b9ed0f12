/*
 * Passes while the UI is only at the city builder state or only at the home screen state.
 */
using Branevia.Pepe.Common.Util.UI;

namespace Branevia.Pepe.Core.PepePlatform.Services.Queue.Constraints
{
    public class AtCityBuilderOrHomeScreenStateConstraint : IExecutionConstraint
    {
        public bool Check() => UIManagerUtils.IsAtCityBuilderUIStateOnly() || UIManagerUtils.IsAtHomeScreenUIStateOnly();
    }
}
