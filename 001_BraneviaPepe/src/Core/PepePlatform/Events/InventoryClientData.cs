/*
 * An empty class with no members, so it holds no data.
 */
namespace Branevia.Pepe.Core.PepePlatform.Events
{
    public class InventoryClientData
    {
    }
}
