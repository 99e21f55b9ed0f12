/*
 * A message holding an item id and a LimitReached flag, with no logic.
 */
namespace Branevia.Pepe.Core.PepePlatform.Events
{
    public class PeriodicRewardMessage
    {
        public string ItemId;
        
        public bool LimitReached;
    }
}
