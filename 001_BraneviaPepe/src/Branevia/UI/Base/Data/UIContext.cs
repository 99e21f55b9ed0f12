using Branevia.DataStructures;

namespace Branevia.UI.Base.Data
{
    /// <summary>
    /// Named string values handed to a UI state's views ({"context", "SHOP_GEMS"}).
    /// </summary>
    public class UIContext : SerializableDictionary<string, string>
    {
    }
}
