/*
 * A view model holding one bindable string, EnvironmentName, for a single environment entry;
 * ViewModel and PropertyBinding come from the project's MVVM layer.
 */
using System.Diagnostics.CodeAnalysis;
using Branevia.Pepe.Common.MVVM;

namespace Branevia.Pepe.Common.Util.EnvironmentSelector
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Local")]
    [SuppressMessage("ReSharper", "FieldCanBeMadeReadOnly.Global")]
    public class EnvironmentItem : ViewModel
    {
        public PropertyBinding<string> EnvironmentName;
    }
}
